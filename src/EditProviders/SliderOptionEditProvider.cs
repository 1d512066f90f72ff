/*
 * Provides a slider editor for style properties whose descriptor validates against a minimum and
 * maximum range. Supports requires a StyleProperty with a non-null descriptor whose ValidationType
 * is MinMaxRange, and returns false otherwise. GetViewInstance resolves the view through the
 * service locator, takes the view model from its DataContext, then assigns DisplayName and
 * Property. The view model stores both values and raises a change notification on each assignment,
 * whether or not the value changed.
 */
using System;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;
using Microsoft.Practices.Prism.Mvvm;
using System.ComponentModel.Composition;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [GenericOptionEditProviderExport(Int32.MaxValue)]
    class SliderOptionEditProvider : IGenericOptionEditProvider
    {
        public FrameworkElement GetViewInstance(IDisplayable option)
        {
            FrameworkElement View = (FrameworkElement) Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance(typeof(SliderOptionEditProviderView));
            SliderOptionEditProviderViewModel viewModel = (SliderOptionEditProviderViewModel) View.DataContext;
            viewModel.DisplayName = option.DisplayName;
            viewModel.Property = option.DisplayableItem as StyleProperty;

            return View;
        }

        public bool Supports(IDisplayable option)
        {
            StyleProperty property = option.DisplayableItem as StyleProperty;
            // The null checks short-circuit left to right, so ValidationType is read only when
            // both the property and its descriptor exist.
            return property != null && property.Descriptor != null && property.Descriptor.ValidationType == ValidValuesTypes.MinMaxRange;
        }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class SliderOptionEditProviderViewModel : BindableBase
    {
        private string _displayName = null;
        private StyleProperty _property = null;

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        public StyleProperty Property
        {
            get
            {
                return _property;
            }
            set
            {
                // The assigned property is not subscribed to, so the view model itself raises
                // nothing when Value changes.
                _property = value;
                OnPropertyChanged(() => Property);
            }
        }
    }
}
