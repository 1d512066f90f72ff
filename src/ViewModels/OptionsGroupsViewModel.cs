using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    [Export]
    internal class OptionsGroupsViewModel : BindableBase
    {
        private readonly INavigationStateService _navigationState;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Gets a binding property containing all the panels to be displayed.
        /// </summary>
        public ObservableCollection<IDisplayGroup> OptionPanes { get; set; }

        //-------------------------------------------------------------------------
        //      Binding Properties
        //-------------------------------------------------------------------------

        /// <summary>
        /// Gets a value representing the name of the currently selected report.
        /// </summary>
        public string ReportName
        {
            get
            {
                if (_navigationState.SelectedReport != null)
                    return _navigationState.SelectedReport.DisplayName;
                return "";
            }
        }

        /// <summary>
        /// Gets a value indicating whether a report is currently displayed.
        /// </summary>
        public bool IsReports
        {
            get { return _navigationState.SelectedReport != null; }
        }

        /// <summary>
        /// Gets a value representing the command that enables events on this view model.
        /// </summary>
        /// <remarks>
        /// This is required because the Tab Item belongs to a different view. Without this, the categories and groups
        /// will show up as empty when the Style Properties Tab Item becomes active.
        ///
        /// It cannot be in the constructor because the links have not been established at that time.
        /// </remarks>
        public ICommand EnableEvents { get; private set; }

        //-------------------------------------------------------------------------
        //      Constructors
        //-------------------------------------------------------------------------

        [ImportingConstructor]
        public OptionsGroupsViewModel(IEventAggregator eventAggregator, INavigationStateService navigationState)
        {
            _navigationState = navigationState;
            _eventAggregator = eventAggregator;
            OptionPanes = new ObservableCollection<IDisplayGroup>();
            EnableEvents = new DelegateCommand<bool?>(OnEnableEvents);
        }

        //-------------------------------------------------------------------------
        //      Methods
        //-------------------------------------------------------------------------

        private void NavigationHierarchyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(() => ReportName);
            OnPropertyChanged(() => IsReports);
        }

        /// <summary>
        /// Callers must pass a value; a null argument throws on Value. Enabling twice without
        /// disabling subscribes the handlers twice.
        /// </summary>
        private void OnEnableEvents(bool? enable)
        {
            if (enable.Value)
            {
                _navigationState.PropertyChanged += NavigationHierarchyPropertyChanged;
                _eventAggregator.GetEvent<DisplayOptionsEvent>().Subscribe(OnDisplayOptions);
                // Groups are rebuilt on every enable so the tab does not show empty when it
                // becomes active after the selection was made elsewhere.
                PopulateInitialOptions();

                // An empty property name forces ReportName and IsReports to refresh for the
                // current selection without waiting for a real change.
                NavigationHierarchyPropertyChanged(_navigationState, new PropertyChangedEventArgs(""));
            }
            else
            {
                _navigationState.PropertyChanged -= NavigationHierarchyPropertyChanged;
                _eventAggregator.GetEvent<DisplayOptionsEvent>().Unsubscribe(OnDisplayOptions);
            }
        }

        private void PopulateInitialOptions()
        {
            // Constructing the initial groups for the first selected
            // category and group.
            if (_navigationState.SelectedCategory != null && _navigationState.SelectedGroup != null)
            {
                // Clear the options first.
                OnDisplayOptions(null);

                // Publishing goes through the event rather than adding directly, so this view
                // model receives each group through its own subscription made just above; the
                // subscription must come first or nothing is added.
                foreach (var group in _navigationState.SelectedGroup.ToDisplayGroups())
                    _eventAggregator.GetEvent<DisplayOptionsEvent>().Publish(group);
            }
        }

        /// <summary>
        /// A null group means clear all panes; any other value is appended, so callers must clear
        /// before republishing to avoid duplicates.
        /// </summary>
        private void OnDisplayOptions(IDisplayGroup obj)
        {
            var cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                if (obj == null)
                    OptionPanes.Clear();
                else
                    OptionPanes.Add(obj);
            }
            finally
            {
                // The previous cursor is restored even if the collection change throws, so the
                // wait cursor never sticks.
                Mouse.OverrideCursor = cursor;
            }
        }
    }
}
