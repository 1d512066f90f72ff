/*
 * Drives the options panel header: the selected group and report names, the names of the
 * neighbouring groups, and commands that step the selected group within the selected category. The
 * step commands and the neighbour names share NextGroupIndex and PreviousGroupIndex, which wrap
 * around the category's children. Names refresh only while EnableEvents is on, and while it is on,
 * any navigation state change re-raises all four names.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Mvvm;

    [Export]
    internal class OptionsPanelViewModel : BindableBase
    {
        private readonly INavigationStateService _navigationState;

        public String GroupName
        {
            get
            {
                // Returns an empty string rather than null when nothing is selected, as ReportName
                // also does.
                if (_navigationState.SelectedGroup != null)
                {
                    return _navigationState.SelectedGroup.DisplayName;
                }
                
                return "";
            }
        }

        public String ReportName
        {
            get
            {
                if (_navigationState.SelectedReport != null)
                {
                    return _navigationState.SelectedReport.DisplayName;
                }

                return "";
            }
        }

        public String NextGroupName
        {
            get
            {
                if (_navigationState.SelectedGroup == null)
                {
                    return "";
                }

                // Shows the name the NextGroup command would select, using the same wrapping
                // index.
                int index = NextGroupIndex();

                return _navigationState.SelectedCategory.Children[index].DisplayName;
            }
        }

        public String PreviousGroupName
        {
            get 
            {
                if (_navigationState.SelectedGroup == null)
                {
                    return "";
                }

                int index = PreviousGroupIndex();

                return _navigationState.SelectedCategory.Children[index].DisplayName;
            }
        }

        public ICommand PreviousGroup { get; private set; }
        public ICommand NextGroup { get; private set; }
        public ICommand EnableEvents { get; private set; }

        [ImportingConstructor]
        public OptionsPanelViewModel(INavigationStateService navigationState)
        {
            _navigationState = navigationState;
            PreviousGroup = new DelegateCommand<object>(OnPreviousGroup);
            NextGroup = new DelegateCommand<object>(OnNextGroup);
            EnableEvents = new DelegateCommand<bool?>(OnEnableEvents);
        }
        
        /// <summary>
        /// Ignores which property changed and re-raises all four names.
        /// </summary>
        private void NavigationHierarchyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(() => GroupName);
            OnPropertyChanged(() => NextGroupName);
            OnPropertyChanged(() => PreviousGroupName);
            OnPropertyChanged(() => ReportName);
        }

        private void OnEnableEvents(bool? enable)
        {
            if (enable.Value)
            {
                _navigationState.PropertyChanged += NavigationHierarchyPropertyChanged;
                // Raising with an empty property name refreshes every name at once, so the panel
                // is current as soon as events are enabled.
                NavigationHierarchyPropertyChanged(_navigationState, new PropertyChangedEventArgs(""));
            }
            else
            {
                // Unsubscribing stops refreshes while disabled; the displayed names then stay as
                // they were.
                _navigationState.PropertyChanged -= NavigationHierarchyPropertyChanged;
            }

        }

        private void OnPreviousGroup(object obj)
        {
            // With no selected category there are no groups to step through, so the command does
            // nothing.
            if (_navigationState.SelectedCategory == null)
            {
                return;
            }

            _navigationState.SelectedGroupIndex = PreviousGroupIndex();
        }

        private void OnNextGroup(object obj)
        {
            if (_navigationState.SelectedCategory == null)
            {
                return;
            }

            _navigationState.SelectedGroupIndex = NextGroupIndex();
        }

        private int NextGroupIndex()
        {
            // Wraps past the end: with 4 groups, index 3 gives 4, which is reset to 0.
            int index = _navigationState.SelectedGroupIndex + 1;
            if (index >= _navigationState.SelectedCategory.Children.Count)
            {
                index = 0;
            }

            return index;
        }

        private int PreviousGroupIndex()
        {
            // Wraps past the start: with 4 groups, index 0 gives -1, which becomes 3.
            int index = _navigationState.SelectedGroupIndex - 1;
            if (index < 0)
            {
                index = _navigationState.SelectedCategory.Children.Count - 1;
            }

            return index;
        }
    }
}
