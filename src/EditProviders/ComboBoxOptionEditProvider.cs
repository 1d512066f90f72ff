/*
 * Supplies the edit view for integer style properties whose valid values come from defaults.
 * Supports checks both of those descriptor fields. GetViewInstance resolves a
 * ComboBoxOptionEditProviderView through the service locator and fills the view model in its
 * DataContext with the option's display name and property. The view model stores those two values
 * and raises change notifications for bindings.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;
using StyleProperty = Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.StyleProperty;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [GenericOptionEditProviderExport(Int32.MaxValue - 100)]
    internal class ComboBoxOptionEditProvider : IGenericOptionEditProvider
    {
        public FrameworkElement GetViewInstance( IDisplayable option )
        {
            // The view model is reached only through this view's DataContext, so the view must be
            // resolved before it can be filled in.
            FrameworkElement view = ( FrameworkElement )ServiceLocator.Current.GetInstance( typeof( ComboBoxOptionEditProviderView ) );

            var viewModel = ( ComboBoxOptionEditProviderViewModel )view.DataContext;
            viewModel.DisplayName = option.DisplayName;
            viewModel.Property = option.DisplayableItem as StyleProperty;

            return view;
        }

        public bool Supports( IDisplayable option )
        {
            // A non-StyleProperty item becomes null here and the option is rejected. An Int
            // property validated in any way other than Defaults is rejected too.
            StyleProperty property = option.DisplayableItem as StyleProperty;
            return ( property != null && property.Descriptor.ValidationType == ValidValuesTypes.Defaults
                     && property.Descriptor.DataType == StyleConfigurationProperty.DataTypes.Int );
        }
    }

    /// <summary>
    /// NonShared makes MEF create a new instance for every request of this export instead of
    /// sharing one.
    /// </summary>
    [PartCreationPolicy( CreationPolicy.NonShared )]
    [Export]
    internal class ComboBoxOptionEditProviderViewModel : BindableBase
    {
        private string _displayName;

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged( () => DisplayName );
            }
        }
        private StyleProperty _property;

        public StyleProperty Property
        {
            get { return _property; }
            set
            {
                _property = value;
                OnPropertyChanged( () => Property );
            }
        }
    }
}
