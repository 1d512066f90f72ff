/*
 * Claims path-typed style properties whose validation rule is an input file, output file,
 * directory or general path, and builds a path editor for them. GetViewInstance resolves the view,
 * takes its view model from DataContext and passes it the option's name and property. The accepted
 * rules are exactly those that PathOptionEditProviderViewModel.BrowseDialogType maps to a dialog,
 * so a claimed property never reaches its NotImplementedException branch.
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
    class PathOptionEditProvider : IGenericOptionEditProvider
    {
        #region Constructor
        #endregion

        #region IOptionEditProvider members

        public FrameworkElement GetViewInstance(IDisplayable option)
        {
            var view = ServiceLocator.Current.GetInstance<PathOptionEditProviderView>();

            var viewModel = (PathOptionEditProviderViewModel)view.DataContext;
            viewModel.DisplayName = option.DisplayName;
            viewModel.Property = option.DisplayableItem as StyleProperty;
            return view;
        }

        public bool Supports(IDisplayable option)
        {
            var property = option.DisplayableItem as StyleProperty;

            // Checking Descriptor here lets the lines below read DataType and ValidationType
            // without further null tests.
            if(property == null || property.Descriptor == null)
                return false;

            var isPathType = property.Descriptor.DataType == StyleConfigurationProperty.DataTypes.PATH;
            var hasSupportedValidationRule = property.Descriptor.ValidationType == ValidValuesTypes.VALIDATIONRULE_FILEPATH_INPUT
                || property.Descriptor.ValidationType == ValidValuesTypes.VALIDATIONRULE_FILEPATH_OUTPUT
                || property.Descriptor.ValidationType == ValidValuesTypes.VALIDATIONRULE_DIRECTORY
                || property.Descriptor.ValidationType == ValidValuesTypes.VALIDATIONRULE_PATH;
            // Both conditions must hold: a PATH property with any other validation rule is
            // rejected, and so is a path rule on any other data type.
            return isPathType && hasSupportedValidationRule;
        }
        #endregion

    }
}
