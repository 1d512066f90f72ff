/*
 * Fills OptionPanes with the display groups sent over DisplayOptionsEvent, for a view to show as
 * option panes. The EnableEvents command subscribes to the event or unsubscribes from it. On
 * subscribing, it clears the panes and republishes each display group of the group already
 * selected in navigation, so they reach OptionPanes through the same event handler. A null payload
 * on the event clears every pane instead of adding one.
 */
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.PubSubEvents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    /// <summary>
    /// Exported with no creation policy given, so MEF applies its default sharing when building it.
    /// </summary>
    [Export]
    class IsogenReportingOptionViewModel
    {
        INavigationStateService _navigationState;
        IEventAggregator _eventAggregator;

        [ImportingConstructor]
        public IsogenReportingOptionViewModel(IEventAggregator eventAggregator, INavigationStateService navigationState)
        {
            _navigationState = navigationState;
            _eventAggregator = eventAggregator;
            OptionPanes = new ObservableCollection<IDisplayGroup>();
            EnableEvents = new DelegateCommand<bool?>(OnEnableEvents);
        }

        public ICommand EnableEvents { get; private set; }

        public ObservableCollection<IDisplayGroup> OptionPanes { get; set; }
        
        /// <summary>
        /// A true argument subscribes and then loads the current selection; false or null
        /// unsubscribes.
        /// </summary>
        private void OnEnableEvents(bool? enable)
        {
            if (enable == true)
            {
                _eventAggregator.GetEvent<DisplayOptionsEvent>().Subscribe(OnDisplayOptions);
                PopulateInitialOptions();
            }
            else
            {
                _eventAggregator.GetEvent<DisplayOptionsEvent>().Unsubscribe(OnDisplayOptions);
            }
        }

        ///<summary>
        ///  If the user has already made a selection, set the OptionPanes from the current selection
        ///</summary>
        private void PopulateInitialOptions()
        {
            // Needs both a selected category and a selected group; otherwise the panes are left as
            // they are.
            if (_navigationState.SelectedCategory != null && _navigationState.SelectedGroup != null)
            {
                // First clear OptionPanes, then add the new options.
                OnDisplayOptions(null);
                foreach (var displayGroup in _navigationState.SelectedGroup.ToDisplayGroups())
                {
                    // Publishing, rather than adding directly, lets every subscriber to
                    // DisplayOptionsEvent receive these groups, and this instance gets them
                    // through OnDisplayOptions.
                    _eventAggregator.GetEvent<DisplayOptionsEvent>().Publish(displayGroup);
                }
            }
        }

        private void OnDisplayOptions(IDisplayGroup obj)
        {
            Cursor currentCursor = Mouse.OverrideCursor;  // Allow nesting of OnDisplayOptions calls.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // A null group is the signal to empty the panes, as PopulateInitialOptions sends
                // before repopulating.
                if (obj == null)
                {
                    OptionPanes.Clear();
                }
                else
                {
                    OptionPanes.Add(obj);
                }
            }
            finally
            {
                // Restoring the saved cursor rather than clearing it keeps an outer call's wait
                // cursor in place, and the finally block does this even when changing the
                // collection throws.
                Mouse.OverrideCursor = currentCursor;
            }
        }
    }
}
