/*
 * Backs a gallery editor that lets the user pick one of a string style property's valid values.
 * Assigning Property unhooks the previous property, hooks the new one through a weak event
 * manager, snapshots its valid values and raises Values and CurrentValue. Any later change on the
 * property raises CurrentValue again, so the selection follows edits made elsewhere. CurrentValue
 * maps the property's value to the matching entry, and writing it copies the chosen entry's value
 * back.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.GalleryImages;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class GalleryOptionEditProviderViewModel : BindableBase
    {
        #region private Fields
        private StyleProperty _property;

        private readonly IRegion _previewRegion;
        private readonly IGalleryImageService _imageService;
        #endregion

        #region Constructor
        [ImportingConstructor]
        public GalleryOptionEditProviderViewModel(IRegionManager regionManager, IGalleryImageService imageService)
        {
            _imageService = imageService;
            // Without a region manager no preview region is looked up, and PopupTarget then
            // returns null.
            _previewRegion = regionManager == null ? null : regionManager.Regions["Preview"];
        }
        #endregion

        #region Properties
        private string _displayName;
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        public StyleProperty Property
        {
            get { return _property; }
            set
            {
                // Assigning the same instance again is ignored, so handlers are not registered
                // twice and no notifications are raised.
                if (_property != value)
                    UpdatePropertyData(value);
            }
        }

        private ValidValue[] _values;

        public ValidValue CurrentValue
        {
            get
            {
                if (_values == null)
                    return null;

                var currentValue = Property.Value.ToString();
                // Compares each entry's Value with the property's value turned into a string. With
                // entries "A" and "B" and a property value of "B", it returns the "B" entry. It
                // returns null when nothing matches, and SingleOrDefault throws if two entries
                // match.
                return _values.SingleOrDefault(x => x.Value.CompareTo(currentValue) == 0 );
            }

            set
            {
                // A cleared selection (null) writes nothing.
                if (Property != null && value != null)
                    Property.Value = value.Value;
            }
        }

        public ObservableCollection<ValidValue> Values
        {
            get
            {
                if (_values == null)
                    return null;

                // Each read builds a new collection from the snapshot, so changes a binding makes
                // to it never reach _values.
                return new ObservableCollection<ValidValue>(_values);
            }
        }

        public FrameworkElement PopupTarget
        {
            get
            {
                // Gives the first active view of the preview region, or null when there is none or
                // it is not a FrameworkElement.
                return _previewRegion == null ? null : _previewRegion.ActiveViews.FirstOrDefault() as FrameworkElement;
            }

        }
        public Drawing UnspecifiedImage
        {
            get { return _imageService.GetImage("Unspecified"); }
        }

        #endregion

        #region Private Methods
        private void UpdatePropertyData(StyleProperty newValue)
        {
            // Unhook the old property before switching, so its later changes no longer refresh
            // this editor. The property holds the handler weakly, so a discarded editor is not
            // kept alive by it.
            if (_property != null)
                PropertyChangedEventManager.RemoveHandler(_property, _property_PropertyChanged, "");
            _property = newValue;
            if (_property != null)
                PropertyChangedEventManager.AddHandler(_property, _property_PropertyChanged, "");
            OnPropertyChanged(() => Property);

            if (_property != null)
            {
                var descriptor = _property.Descriptor as StringStylePropertyDescriptor;
                if (descriptor != null)
                    _values = descriptor.ValidValues.ToArray();
            }
            else
                _values = null;

            // Values and CurrentValue are raised only after the snapshot is replaced, so bindings
            // read the new list and its matching selection.
            OnPropertyChanged(() => Values);
            OnPropertyChanged(() => CurrentValue);
        }

        private void _property_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(() => CurrentValue);
        }
        #endregion
    }
}
