using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows.Controls.RichTextBoxUI;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// This OEP is capable of providing a view and view model specific to providing a preview for text that may contain Rich Text Tags.
    /// </summary>
    [GenericOptionEditProviderExport(Int32.MaxValue - 100)]
    class RichTextOptionEditProvider : IGenericOptionEditProvider
    {
        /// <summary>
        /// This method returns a view instance capable of supporting an OEP
        /// </summary>
        /// <param name="option">The option we want to present</param>
        /// <returns>A view instance capable of supporting an OEP</returns>
        public FrameworkElement GetViewInstance(IDisplayable option)
        {
            var view = ServiceLocator.Current.GetInstance<RichTextOptionEditProviderView>();
            // The view is expected to create its own view model as its DataContext; the cast fails
            // if it holds anything else.
            var viewModel = (RichTextOptionEditProviderViewModel)view.DataContext;
            viewModel.DisplayName = option.DisplayName;
            // The property is null when the displayable item is not a StyleProperty.
            viewModel.Property = option.DisplayableItem as StyleProperty;
            return view;
        }

        /// <summary>
        /// This method returns whether or not this OEP is capable of displaying the given property.
        /// </summary>
        /// <param name="option">The property to be verified</param>
        /// <returns>True if this OEP supports the property, otherwise false.</returns>
        public bool Supports(IDisplayable option)
        {
            var property = option.DisplayableItem as StyleProperty;
            if (property == null || property.Descriptor == null)
            {
                return false;
            }

            // Plain text properties are accepted as well as rich-text comments, so both get the
            // preview.
            return property.Descriptor.ValidationType == ValidValuesTypes.CommentRichText ||
                   property.Descriptor.ValidationType == ValidValuesTypes.Text;
        }
    }

    /// <summary>
    /// The view model class for the RichTextOptionEditProvider.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    class RichTextOptionEditProviderViewModel : BindableBase
    {
        private string _displayName;
        private StyleProperty _property;
        private readonly IRegion _previewRegion;

        /// <summary>
        /// The default constructor
        /// </summary>
        /// <param name="regionManager">The application's region manager</param>
        [ImportingConstructor]
        public RichTextOptionEditProviderViewModel(IRegionManager regionManager)
        {
            // The Preview region is looked up once, at construction. The indexer requires that
            // region to be registered by then.
            _previewRegion = regionManager == null ? null : regionManager.Regions["Preview"];
        }

        /// <summary>
        /// The display name
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        /// <summary>
        /// The property
        /// </summary>
        public StyleProperty Property
        {
            get { return _property; }
            set
            {
                // Assigning the same instance raises no change notification.
                if (_property == value)
                {
                    return;
                }

                _property = value;
                OnPropertyChanged(() => Property);
            }
        }

        /// <summary>
        /// The preview view
        /// </summary>
        public FrameworkElement PreviewView
        {
            get
            {
                if (_previewRegion == null)
                {
                    return null;
                }
                // Returns whichever view is first active in the Preview region at read time; no
                // notification is raised when that changes.
                return _previewRegion.ActiveViews.FirstOrDefault() as FrameworkElement;
            }
        }
    }
}
