/*
 * Supplies a two-state editor for a style property whose descriptor is boolean or string typed and
 * carries exactly two images, so the user flips between two values shown as pictures. The provider
 * resolves a view through the service locator and treats its DataContext as the view model. It
 * sets DisplayName first, then Property. Setting Property rebuilds three index-aligned tables
 * (stored values, display values, images) and subscribes to the property's change events, so edits
 * to Value made elsewhere refresh the two checked flags and CurrentImage. The two flags read and
 * write Property.Value through those tables, and the toggle command inverts the first flag.
 */
using System;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.GalleryImages;
using System.Windows.Media;
using Microsoft.Practices.Prism.Mvvm;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using System.ComponentModel;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [GenericOptionEditProviderExport(Int32.MaxValue - 200)]
    class DualImageOptionEditProvider : IGenericOptionEditProvider
    {
        public FrameworkElement GetViewInstance(IDisplayable option)
        {
            // The cast throws if the resolved view is not a FrameworkElement, or if its
            // DataContext is not this view model type.
            FrameworkElement View = (FrameworkElement)Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance(typeof(DualImageOptionEditProviderView));
            DualImageOptionEditProviderViewModel viewModel = (DualImageOptionEditProviderViewModel)View.DataContext;
            viewModel.DisplayName = option.DisplayName;
            // When DisplayableItem is not a StyleProperty, `as` yields null; the Property setter
            // then leaves every value table null.
            viewModel.Property = option.DisplayableItem as StyleProperty;

            return View;
        }

        public bool Supports(IDisplayable option)
        {
            // Returns true only for a boolean or string descriptor with exactly two images. For
            // example, a string descriptor with three images returns false.
            StyleProperty property = option.DisplayableItem as StyleProperty;
            if (property != null)
                if (property.Descriptor != null)
                    if((property.Descriptor is BooleanStylePropertyDescriptor || property.Descriptor is StringStylePropertyDescriptor) && property.Descriptor.Images.Count() == 2)
                        return true;
            return false;
        }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    class DualImageOptionEditProviderViewModel : BindableBase
    {
        /// <summary>
        /// _internalValues holds what gets written to Property.Value, _values holds what the view
        /// shows, and _images holds the matching pictures; index 0 and 1 line up across all three.
        /// </summary>
        private readonly IGalleryImageService _imageService = null;
        private string _displayName = null;
        private StyleProperty _property = null;
        private Drawing[] _images = null;
        private object[] _internalValues = null;

        public ICommand TogglePropertySetToFirstValue { get; set; }

        [ImportingConstructor]
        public DualImageOptionEditProviderViewModel(IGalleryImageService imageService)
        {
            _imageService = imageService;
            // When Value matches neither entry, the first flag reads false, so the toggle writes
            // the first value.
            TogglePropertySetToFirstValue = new DelegateCommand(() =>
                {
                    this.IsPropertySetToFirstValue = !this.IsPropertySetToFirstValue;
                });
        }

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
        private object[] _values;
        public StyleProperty Property
        {
            get
            {
                return _property;
            }
            set
            {
                // Handlers move from the old property to the new one, and the property holds them
                // weakly, so neither a discarded property nor a discarded view model keeps this
                // view model alive or raises stale notifications.
                if (_property != value)
                {
                    if (_property != null)
                        PropertyChangedEventManager.RemoveHandler(_property, OnPropertyChanged, "");
                    _property = value;
                    if (_property != null)
                        PropertyChangedEventManager.AddHandler(_property, OnPropertyChanged, "");
                    // UpdatePropertyValuesAndImages must run before the two flag notifications,
                    // because their getters index _internalValues for the new property.
                    OnPropertyChanged(() => Property);
                    UpdatePropertyValuesAndImages();
                    OnPropertyChanged(() => IsPropertySetToFirstValue);
                    OnPropertyChanged(() => IsPropertySetToSecondValue);
                }
            }
        }

        /// <summary>
        /// The handler is registered for every property name (""), so this check drops any change
        /// other than Value.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                OnPropertyChanged(() => IsPropertySetToFirstValue);
                OnPropertyChanged(() => IsPropertySetToSecondValue);
                OnPropertyChanged(() => CurrentImage);
            }
        }

        /// <summary>
        /// Falls back to the gallery image "Unspecified" when Value matches neither entry. A string
        /// value outside the first two valid values is one such case.
        /// </summary>
        public Drawing CurrentImage
        {
            get
            {
                if(_images == null)
                    return null;
                if (this.IsPropertySetToFirstValue)
                    return _images[0];
                if (this.IsPropertySetToSecondValue)
                    return _images[1];
                return _imageService.GetImage("Unspecified");
            }
        }

        public bool IsPropertySetToFirstValue
        {
            get
            {
                // For a boolean descriptor the table is { true, false }, so Value true makes this
                // flag true and the second flag false.
                return this.Property != null ? this.Property.Value.Equals(_internalValues[0]) : false;
            }
            set
            {
                if (this.Property != null)
                {
                    // Setting true writes the first value only if it is not already set. Setting
                    // false switches to the second value only when the first is current; if Value
                    // matches neither entry, false changes nothing.
                    if (value && !this.Property.Value.Equals(_internalValues[0]))
                    {
                        this.Property.Value = _internalValues[0];
                        OnPropertyChanged(() => IsPropertySetToFirstValue);
                        OnPropertyChanged(() => IsPropertySetToSecondValue);
                        OnPropertyChanged(() => CurrentImage);
                    }
                    if (!value && this.Property.Value.Equals(_internalValues[0]))
                    {
                        this.Property.Value = _internalValues[1];
                        OnPropertyChanged(() => IsPropertySetToFirstValue);
                        OnPropertyChanged(() => IsPropertySetToSecondValue);
                        OnPropertyChanged(() => CurrentImage);
                    }
                }
            }
        }

        public bool IsPropertySetToSecondValue
        {
            get
            {
                return this.Property != null ? this.Property.Value.Equals(_internalValues[1]) : false;
            }
            set
            {
                if (this.Property != null)
                {
                    // Mirrors the first flag with the indices swapped. Setting false moves Value
                    // from the second entry to the first.
                    if (value && !this.Property.Value.Equals(_internalValues[1]))
                    {
                        this.Property.Value = _internalValues[1];
                        OnPropertyChanged(() => IsPropertySetToFirstValue);
                        OnPropertyChanged(() => IsPropertySetToSecondValue);
                        OnPropertyChanged(() => CurrentImage);
                    }
                    if (!value && this.Property.Value.Equals(_internalValues[1]))
                    {
                        this.Property.Value = _internalValues[0];
                        OnPropertyChanged(() => IsPropertySetToFirstValue);
                        OnPropertyChanged(() => IsPropertySetToSecondValue);
                        OnPropertyChanged(() => CurrentImage);
                    }
                }
            }
        }

        /// <summary>
        /// All three tables are cleared first, so a null property or any other descriptor type
        /// leaves them null. For a string descriptor, the tables come from the Value, DisplayName
        /// and Image of ValidValues[0] and ValidValues[1].
        /// </summary>
        private void UpdatePropertyValuesAndImages()
        {
            _images = null;
            _values = null;
            _internalValues = null;
            if (_property != null)
            {
                if (_property.Descriptor is BooleanStylePropertyDescriptor)
                {
                    BooleanStylePropertyDescriptor descriptor = (BooleanStylePropertyDescriptor)_property.Descriptor;
                    _internalValues = new object[] { true, false };
                    // For booleans the displayed values are the same true and false that are
                    // stored.
                    _values = new object[] { true, false };
                    _images = new Drawing[] { descriptor.TrueImage, descriptor.FalseImage };
                }
                else if (_property.Descriptor is StringStylePropertyDescriptor)
                {
                    StringStylePropertyDescriptor descriptor = _property.Descriptor as StringStylePropertyDescriptor;
                    _internalValues = new object[] { descriptor.ValidValues[0].Value, descriptor.ValidValues[1].Value };
                    _values = new object[] { descriptor.ValidValues[0].DisplayName, descriptor.ValidValues[1].DisplayName };
                    _images = new Drawing[] { descriptor.ValidValues[0].Image, descriptor.ValidValues[1].Image };
                }
            }
            OnPropertyChanged(() => CurrentImage);
            OnPropertyChanged(() => Values);
        }

        /// <summary>
        /// Values follows the same index order as the images, so index 0 shows the first value's
        /// label.
        /// </summary>
        public object[] Values
        {
            get 
            {
                return this._values; 
            }
        }
    }
}
