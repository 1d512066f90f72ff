using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Category = Microsoft.Practices.Prism.Logging.Category;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.PubSubEvents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    /// <summary>
    /// Binding converter that wraps a display group in a new container view model; ConvertBack
    /// unwraps it again.
    /// </summary>
    [ValueConversion(typeof(IDisplayGroup), typeof(GroupContainerViewModel))]
    class DisplayGroupToGroupContainerViewModelConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var group       = value as IDisplayGroup;
            // Each call resolves a fresh non-shared container, so no two bindings share one. A
            // value that is not an IDisplayGroup still yields a container, with a null Group.
            var viewModel   = ServiceLocator.Current.GetInstance<GroupContainerViewModel>();
            viewModel.Group = group;

            return viewModel;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than a container converts back to null.
            var viewModel = value as GroupContainerViewModel;
            if (viewModel == null) return null;

            return viewModel.Group;
        }
    }

    /// <summary>
    /// NonShared, so every resolve builds a new instance with its own style-change subscription.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class GroupContainerViewModel : BindableBase
    {
        private IDisplayGroup _group;
        readonly ICurrentStyleService _currentStyleService;
        readonly PropertyChangedEventHandler _styleHandler;
        private bool _isOptionsPaneVisible;

        public IDisplayGroup Group
        {
            get { return _group; }
            set
            {
                // Compared by reference. When the group changes, every property derived from it is
                // raised too so that bindings refresh.
                if (!ReferenceEquals(_group, value))
                {
                    _group = value;
                    OnPropertyChanged(() => Group);
                    OnPropertyChanged(() => GroupName);
                    OnPropertyChanged(() => ClearableOptions);
                    OnPropertyChanged(() => ShowClearOptions);
                }
            }
        }

        [ImportingConstructor]
        public GroupContainerViewModel(ICurrentStyleService currentStyleService)
        {
            _currentStyleService = currentStyleService;

            // Hooks the current style so that option values changed elsewhere refresh the
            // clearable list. The hook holds the container weakly, so a container the view has
            // dropped is collected and its finalizer unhooks it.
            var container = new WeakReference(this);
            _styleHandler = (s, e) =>
            {
                var self = container.Target as GroupContainerViewModel;
                if (self != null) self.OnStylePropertyChanged(s, e);
            };
            _currentStyleService.Current.StylePropertyChanged += _styleHandler;

            ClearOptionCommand = new DelegateCommand<IDisplayable>(ClearOption);
            ToggleClearableOptionsList = new DelegateCommand(() =>
            {
                IsClearableOptionListVisible = !IsClearableOptionListVisible;
                // The flag has no change notification of its own, so the toggle raises it by hand.
                OnPropertyChanged(() => IsClearableOptionListVisible);
            });
        }

        ~GroupContainerViewModel()
        {
            // An exception escaping a finalizer would end the process, so any failure to unhook is
            // swallowed.
            try
            {
                _currentStyleService.Current.StylePropertyChanged -= _styleHandler;
            }
            catch (Exception) { }
        }

        public ICommand ToggleClearableOptionsList { get; set; }
        public ICommand ClearOptionCommand { get; set; }

        public string GroupName
        {
            get
            {
                return Group == null ? null : Group.DisplayName;
            }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<IDisplayable> ClearableOptions
        {
            get
            {
                // With no group the list is empty, so ShowClearOptions reads false.
                if (Group == null) return new System.Collections.ObjectModel.ReadOnlyCollection<IDisplayable>(new Option[] { });

                // Rebuilt on every read from the group's current values.
                List<IDisplayable> options = new List<IDisplayable>(); 

                foreach (var displayableObject in Group.Displayables)
                {
                    if (CanClearOption(displayableObject)) options.Add(displayableObject);
                }

                // With nothing left to clear, the open list is closed as well.
                if (options.Count == 0)
                {
                    IsClearableOptionListVisible = false;
                    OnPropertyChanged(() => IsClearableOptionListVisible);                    
                }
                    

                return new System.Collections.ObjectModel.ReadOnlyCollection<IDisplayable>(options); 
            }
        }

        public bool IsClearableOptionListVisible { get; set; }

        public bool ShowClearOptions
        {
            get
            {
                // True only when at least one option differs from its default and the options pane
                // is shown.
                return (ClearableOptions.Count > 0 && IsOptionsPaneVisible);
            }
        }

        public bool IsOptionsPaneVisible
        {
            get { return _isOptionsPaneVisible; }
            set
            {
                _isOptionsPaneVisible = value;
                // ShowClearOptions is the only property derived from this value.
                OnPropertyChanged(() => ShowClearOptions);
            }
        }

        private static bool CanClearOption(IDisplayable option)
        {
            StyleNode node = option.DisplayableItem as StyleNode;

            if (node != null) return false; //Container, nothing to clear, exit

            StyleProperty property = option.DisplayableItem as StyleProperty;

            if (property == null) return false; //Unknown type, exit

            // An option is clearable only while its value differs from the descriptor's default.
            return !property.Value.Equals(property.Descriptor.DefaultValue);
        }

        private void ClearOption(IDisplayable option)
        {
            try
            {
                StyleProperty property = option.DisplayableItem as StyleProperty;

                // Resetting to the default drops the option from ClearableOptions. Both dependents
                // are raised so the list and its toggle update.
                property.Value = property.Descriptor.DefaultValue;
                OnPropertyChanged(() => ClearableOptions);
                OnPropertyChanged(() => ShowClearOptions);
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown, since this runs from a UI command.
                var logger = ServiceLocator.Current.GetInstance<ILoggerFacade>();
                logger.Log(String.Format(Properties.Resources.SimpleErrorMessage, ex.GetType().Name, ex.Message), Category.Exception, Priority.High);
            }
        }

        private void OnStylePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A container with no group yet has nothing to refresh.
            if (Group == null) return;
            foreach(var displayableObject in Group.Displayables)
            {
                // Only property names that belong to this group refresh it. Returning after the
                // first match means each change raises once.
                if (displayableObject.Id == e.PropertyName)
                {
                    OnPropertyChanged(() => ClearableOptions);                    
                    OnPropertyChanged(() => ShowClearOptions);
                    return;
                }
            }
        }
    }
}
