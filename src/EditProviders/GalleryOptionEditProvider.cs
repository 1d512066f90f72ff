/*
 * Decides whether an option can be edited with an image gallery and, if so, builds that editor.
 * Supports accepts a style property only when its descriptor is a string descriptor with more than
 * one valid value and at least one image. GetViewInstance then resolves a gallery view and gives
 * its view model the option's name and property.
 */
using System.Linq;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.GalleryImages;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [GenericOptionEditProviderExport(2147483457)]
    class GalleryOptionEditProvider : IGenericOptionEditProvider
    {
        #region IOptionEditProvider members

        public FrameworkElement GetViewInstance(IDisplayable option)
        {
            var view = (FrameworkElement)ServiceLocator.Current.GetInstance(typeof(GalleryOptionEditProviderView));

            // The view's DataContext must be a GalleryOptionEditProviderViewModel; any other type
            // makes this cast throw InvalidCastException.
            var viewModel = (GalleryOptionEditProviderViewModel)view.DataContext;
            viewModel.DisplayName = option.DisplayName;
            // An item that is not a StyleProperty becomes null through the as cast rather than
            // throwing.
            viewModel.Property = option.DisplayableItem as StyleProperty;
            return view;
        }

        public bool Supports(IDisplayable option)
        {
            var property = option.DisplayableItem as StyleProperty;
            return property != null
                && property.Descriptor != null
                && property.Descriptor is StringStylePropertyDescriptor
                && (property.Descriptor as StringStylePropertyDescriptor).ValidValues.Count > 1
                && property.Descriptor.Images.Count() > 0;
        }

        #endregion
    }
}
