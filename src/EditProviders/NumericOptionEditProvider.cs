/*
 * Offers a numeric editor for style properties whose descriptor data type is integer or real.
 * GetViewInstance resolves a NumericOptionEditProviderView from the service locator and takes its
 * view model from DataContext. It then hands that view model the option's display name and
 * property, and the view model converts values to display units.
 */
using System;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;
using Microsoft.Practices.ServiceLocation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [GenericOptionEditProviderExport(Int32.MaxValue - 100)]
    class NumericOptionEditProvider : IGenericOptionEditProvider
    {
        #region Constructor
        #endregion

        #region IOptionEditProvider members
        
        public FrameworkElement GetViewInstance(IDisplayable option)
        {
            var view = ServiceLocator.Current.GetInstance<NumericOptionEditProviderView>();

            var viewModel = (NumericOptionEditProviderViewModel) view.DataContext;
            viewModel.DisplayName = option.DisplayName;
            viewModel.Property = option.DisplayableItem as StyleProperty;
            return view;
        }

        public bool Supports(IDisplayable option)
        {
            var property = option.DisplayableItem as StyleProperty;
            // A missing descriptor is rejected before its data type is read, so an option without
            // one is never claimed.
            return property != null 
                && property.Descriptor != null 
                && (property.Descriptor.DataType == StyleConfigurationProperty.DataTypes.INTEGER 
                || property.Descriptor.DataType == StyleConfigurationProperty.DataTypes.REAL);
        }
        #endregion

    }
}
