/*
 * Backs the header bar: it mirrors the shared navigation state's selected category or group in
 * Current, republishes the navigation hierarchy and runs global searches. Current works both ways.
 * Setting it writes to INavigationStateService, and the service's PropertyChanged events write
 * back into _current and raise change notifications. A search passes SearchCriteria to the
 * service, records successful texts in RecentSearches and navigates the "Content" region to the
 * Content view.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Controls;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.ServiceLocation;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Controls.SearchBox;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views;
    [Export]
    internal class HeaderViewModel : BindableBase
    {
        /// <summary>
        /// Holds a Category, a GroupBase or null; the constructor prefers the selected group over
        /// the selected category.
        /// </summary>
        private object _current;
        private readonly INavigationStateService _navigationState;

        public IHierarchyNode<Category> NavigationHierarchy { get; private set; }

        public object Current
        {
            get { return _current; }
            set
            {
                if (!Object.Equals(_current, value))
                {
                    Category category = value as Category;
                    GroupBase group = value as GroupBase;
                    // Choosing a category selects its first child group instead, so Current ends
                    // up holding that group rather than the category.
                    if (category != null)
                    {
                        _navigationState.SelectedGroup = category.Children[0];

                        _current = category.Children[0];
                        OnPropertyChanged(() => Current);
                    }
                    else if (group != null)
                    {
                        // _current is not assigned here; OnNavigationStatePropertyChanged stores
                        // the group when the navigation state reports a SelectedGroup change.
                        _navigationState.SelectedGroup = group;
                    }
                    else
                    {
                        // Any other value, including null, clears the selected category, but only
                        // when one is set.
                        if (_navigationState.SelectedCategory != null)
                        {
                            _navigationState.SelectedCategory = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// List of recent Search Strings
        /// </summary>
        public ObservableCollection<String> RecentSearches { get; private set; }

        /// <summary>
        /// List of SearchKeywords
        /// </summary>
        public ObservableCollection<ISearchKeyword> SearchKeywords { get; private set; }

        private SearchCriteria SearchCriteria { get; set; }

        public ICommand SearchTextChangedCommand { get; private set; }

        public ICommand SearchCommand { get; private set; }

        public ICommand PreviewClickedCommand { get; private set; }

        [ImportingConstructor]
        public HeaderViewModel(INavigationStateService navigationState)
        {
            _navigationState = navigationState;

            _current = _navigationState.SelectedGroup != null ? (object)_navigationState.SelectedGroup : _navigationState.SelectedCategory;
            NavigationHierarchy = _navigationState.Hierarchy;
            _navigationState.PropertyChanged += OnNavigationStatePropertyChanged;

            SetupSearchCommand();
        }

        private void OnNavigationStatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The hierarchy is published twice, first as null, so bound views drop and rebuild
            // their items even if the service returns the same object.
            if (e.PropertyName == PropertySupport.ExtractPropertyName(() => _navigationState.Hierarchy))
            {
                NavigationHierarchy = null;
                OnPropertyChanged(() => NavigationHierarchy);
                NavigationHierarchy = _navigationState.Hierarchy;
                OnPropertyChanged(() => NavigationHierarchy);
            }

            if (e.PropertyName == PropertySupport.ExtractPropertyName(() => _navigationState.SelectedCategory))
            {
                _current = _navigationState.SelectedCategory;
                OnPropertyChanged(() => Current);
            }

            // Each event names one property, so the later of a category and a group notification
            // decides what _current holds.
            if (e.PropertyName == PropertySupport.ExtractPropertyName(() => _navigationState.SelectedGroup))
            {
                _current = _navigationState.SelectedGroup;
                OnPropertyChanged(() => Current);
            }
        }

        private void SetupSearchCommand()
        {
            SearchCommand = new DelegateCommand<SearchCriteria>(OnSearch);
            RecentSearches = new ObservableCollection<String>();
            // The keyword handlers offered to the search box; this list is built once here and not
            // changed afterwards in this class.
            SearchKeywords = new ObservableCollection<ISearchKeyword>
            {
                new OptionSwitchSearchKeyword(),
                new IConfigureSearchKeyword(),
                new AlternativeTextSearchKeyword()
            };
        }

        private void OnSearch(SearchCriteria criteria)
        {
            SearchCriteria = criteria;
            if (SearchCriteria != null)
            {
                // Searches only with filter text or at least one keyword; a null criteria or an
                // empty query does nothing.
                if (!string.IsNullOrEmpty(SearchCriteria.FilterText) || (SearchCriteria.Keywords.Count > 0))
                {
                    // The earlier override is restored in finally, so a throwing search or
                    // navigation still resets the cursor.
                    Cursor previousCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        if (_navigationState.GlobalSearch(SearchCriteria.Text, SearchCriteria.FilterText, SearchCriteria.Keywords))
                        {
                            // Only successful searches are remembered, and the same text is added
                            // again on each repeat.
                            RecentSearches.Add(SearchCriteria.Text);
                        }

                        // Navigation to the results view happens whether or not the search
                        // succeeded.
                        IRegionManager regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
                        regionManager.RequestNavigate("Content", typeof(Content).FullName);
                    }
                    finally
                    {
                        Mouse.OverrideCursor = previousCursor;
                    }
                }
            }
        }
    }
}
