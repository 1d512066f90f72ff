/*
 * Supplies the edit view for boolean style properties. Supports accepts an option only when its
 * item is a StyleProperty whose descriptor data type is Bool. GetViewInstance resolves a
 * CheckBoxOptionEditProviderView through the service locator and fills the view model in its
 * DataContext with the option's name and property, and the view model raises change notifications
 * for bindings.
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
    internal class CheckBoxOptionEditProvider : IGenericOptionEditProvider
    {
        public FrameworkElement GetViewInstance( IDisplayable option )
        {
            // The view model is reached only through the resolved view's DataContext, so the view
            // has to be resolved before it can be filled in.
            var view = ( FrameworkElement )ServiceLocator.Current.GetInstance( typeof( CheckBoxOptionEditProviderView ) );

            var viewModel = ( CheckBoxOptionEditProviderViewModel )view.DataContext;
            viewModel.DisplayName = option.DisplayName;
            viewModel.Property = option.DisplayableItem as StyleProperty;

            return view;
        }

        public bool Supports( IDisplayable option )
        {
            // The as cast yields null for any other item type, so Supports returns false instead
            // of throwing.
            var property = option.DisplayableItem as StyleProperty;
            return ( property != null && property.Descriptor.DataType == StyleConfigurationProperty.DataTypes.Bool );
        }
    }

    /// <summary>
    /// NonShared makes MEF create a new instance for every request of this export instead of
    /// sharing one.
    /// </summary>
    [PartCreationPolicy( CreationPolicy.NonShared )]
    [Export]
    internal class CheckBoxOptionEditProviderViewModel : BindableBase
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
