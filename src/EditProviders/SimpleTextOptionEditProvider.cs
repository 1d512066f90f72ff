/*
 * Provides a plain text editor for any option, because Supports accepts every input; its export
 * value is Int32.MaxValue - 1. The provider resolves the view through the service locator, then
 * sets DisplayName and Property on the view model taken from the view's DataContext. Property is
 * null when the option's item is not a StyleProperty. The view model only stores the two values
 * and raises a notification on every assignment, even when the value is unchanged. It does not
 * subscribe to the property's own change events.
 */
using System;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Microsoft.Practices.Prism.Mvvm;
using System.ComponentModel.Composition;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [GenericOptionEditProviderExport(Int32.MaxValue - 1)]
    class SimpleTextOptionEditProvider : IGenericOptionEditProvider
    {
        public FrameworkElement GetViewInstance(IDisplayable option)
        {
            FrameworkElement View = (FrameworkElement)Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance(typeof(SimpleTextOptionEditProviderView));
            SimpleTextOptionEditProviderViewModel viewModel = (SimpleTextOptionEditProviderViewModel)View.DataContext;
            viewModel.DisplayName = option.DisplayName;
            viewModel.Property = option.DisplayableItem as StyleProperty;

            return View;
        }

        public bool Supports(IDisplayable option)
        {
            // Accepts every option, including ones whose item is not a StyleProperty.
            return true;
        }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class SimpleTextOptionEditProviderViewModel : BindableBase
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
                // Unlike the two-image editor, this setter neither checks for an unchanged value
                // nor listens to the property.
                _property = value;
                OnPropertyChanged(() => Property);
            }
        }
    }
}
