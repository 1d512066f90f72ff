/*
 * Tracks which category, group and report are selected in a navigation tree, keeps the three in
 * step, and drives the Prism regions and option-display events from that selection. Each property
 * setter goes through one Update method. That method adjusts the other two selections, raises
 * change notifications in category, group, report order, and then republishes the display groups
 * and navigates the Preview, Options and Content regions. Global search walks every pane and
 * report of the injected hierarchy and collects matches into result panes. It then appends a
 * search results category to the exposed root and selects the category's new group.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services
{
    [Export(typeof(INavigationStateService))]
    class NavigationStateService : BindableBase, INavigationStateService
    {
        /// <summary>
        /// The three selection fields are written only inside the three Update methods, so a change
        /// to one always passes through the logic that adjusts the others.
        /// </summary>
        private Category _selectedCategory;
        private GroupBase _selectedGroup;
        private Report _selectedReport;
        private readonly IEventAggregator _eventAggregator;
        private readonly INavigationHierarchy _navigationHierarchy;
        /// <summary>
        /// Root exposed as Hierarchy; its children start as the injected hierarchy's categories and
        /// are later replaced by that list plus a search results category.
        /// </summary>
        private readonly StyleRoot _navigationRoot;
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Scans the exposed root's children, not the injected hierarchy, so it finds the search
        /// category only after AddSearchResultsToHierarchy has appended it, and returns null before
        /// the first search.
        /// </summary>
        private SearchResultsCategory SearchCategory
        {
            get
            {
                foreach (Category cat in Hierarchy.Children)
                {
                    if (cat is SearchResultsCategory)
                        return (SearchResultsCategory)cat;
                }
                return null;
            }
        }
        /// <summary>
        /// Lookups use the group's exact runtime type, so every group that becomes selected needs
        /// its concrete type as a key in both maps.
        /// </summary>
        private readonly Dictionary<Type, Type> _groupTypeToPreviewType = new Dictionary<Type, Type>
        {
            {typeof(Group), typeof(Preview)},
            {typeof(ReportGroup), typeof(ReportsPreview)},
            {typeof(IsogenReportingGroup), typeof(IsogenReportingPreview)}
        };
        /// <summary>
        /// Group and ReportGroup share one options view; only the reporting group has its own.
        /// </summary>
        private readonly Dictionary<Type, Type> _groupTypeToOptionsType = new Dictionary<Type, Type>
        {
            {typeof(Group), typeof(OptionGroups)},
            {typeof(ReportGroup), typeof(OptionGroups)},
            {typeof(IsogenReportingGroup), typeof(IsogenReportingOptions)}
        };

        [ImportingConstructor]
        public NavigationStateService(IEventAggregator eventAggregator, INavigationHierarchy navigationHierarchy, ICurrentStyleService currentStyleService, IRegionManager regionManager)
        {
            _eventAggregator = eventAggregator;
            _navigationHierarchy = navigationHierarchy;
            // The root is named after the style that is current at construction, and this class
            // never renames it.
            _navigationRoot = new StyleRoot(currentStyleService.Current.Name);
            _navigationRoot.Children = navigationHierarchy.Root;
            _regionManager = regionManager;
        }

        public IHierarchyNode<Category> Hierarchy
        {
            get { return _navigationRoot; }
        }

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set { UpdateCategory(value); }
        }

        public int SelectedCategoryIndex
        {
            get
            {
                // Returns the selected category's position among the root's children, or -1 when
                // none is selected or it is not among them.
                for (int x = 0; x < Hierarchy.Children.Count; x++)
                {
                    if (Hierarchy.Children[x] == SelectedCategory)
                        return x;
                }
                return -1;
            }
            set
            {
                // Indexes outside 0..Count-1 are rejected before anything changes, so a bad index
                // leaves the selection as it was.
                if (value < 0 || value >= Hierarchy.Children.Count)
                    throw new ArgumentOutOfRangeException("value", "Index out of range.");
                UpdateCategory(Hierarchy.Children[value]);
            }
        }

        public GroupBase SelectedGroup 
        { 
            get { return _selectedGroup; }
            set { UpdateGroup(value); }
        }

        public Report SelectedReport
        {
            get { return _selectedReport; }
            set { UpdateReport(value); }
        }

        public int SelectedGroupIndex
        {
            get 
            {
                if (SelectedCategory == null)
                    return -1; // we presume SelectedCategory is initialised before SelectedGroup, so just return -1 if it has not been.
                for (int x = 0; x < SelectedCategory.Children.Count; x++)
                {
                    if (SelectedCategory.Children[x] == SelectedGroup)
                        return x;
                }
                return -1;
            }
            set 
            {
                // Without a selected category there is no group list to index, so setting fails
                // with a message naming the SelectedCategory property.
                if (SelectedCategory == null)
                    throw new ArgumentException(PropertySupport.ExtractPropertyName(() => SelectedCategory) + " is null");
                if (value < 0 || value >= SelectedCategory.Children.Count)
                    throw new ArgumentOutOfRangeException("value", "Index out of range.");
                UpdateGroup(SelectedCategory.Children[value]);
            }
        }

        /// <summary>
        /// Selecting a category also picks a group and a report, and only then notifies. A null
        /// category clears the Content region.
        /// </summary>
        private void UpdateCategory(Category newCategory)
        {
            if (newCategory != _selectedCategory)
            {
                bool groupChanged = false;
                bool reportChanged = false;
                // A non-empty category whose first group differs from the current group gets that
                // first group selected; in every other case a non-null current group is cleared.
                // For example, moving from category A with group A2 selected to category B with
                // groups B1 and B2 selects B1.
                if (newCategory != null && newCategory.Children.Count > 0 && newCategory.Children[0] != _selectedGroup)
                {
                    _selectedGroup = newCategory.Children[0];
                    groupChanged = true;
                }
                else if (_selectedGroup != null)
                {
                    _selectedGroup = null;
                    groupChanged = true;
                }
                // The report follows the resulting group: a report group selects its first report,
                // and any other group (or none) clears the report.
                ReportGroup reports = _selectedGroup as ReportGroup;
                if (reports != null)
                {
                    // Changing categories can potentially result in _selectedGroup changing back to 
                    // 1st group in category. In change _selectedGroup back to report group from the 1st group, 
                    // _selectedReport should be set accordingly to the first report. 
                    if (_selectedReport != reports.Reports[0])
                    {
                        _selectedReport = reports.Reports[0];
                        reportChanged = true;
                    }
                }
                else if (_selectedReport != null)
                {
                    _selectedReport = null;
                    reportChanged = true;
                }

                // The category is assigned after the group and report, and all notifications come
                // after the assignments, so handlers reading any of the three properties see the
                // final state.
                _selectedCategory = newCategory;
                
                OnPropertyChanged(() => SelectedCategory);
                // Make sure content is cleared
                if (SelectedCategory == null)
                {
                    // With no category, the Content region is sent back to the Navigation view,
                    // because RaiseDisplayGroupChangeEvents navigates regions only for a non-null
                    // group.
                    _regionManager.RequestNavigate("Content", typeof(Navigation).FullName);
                }
                if (groupChanged)
                    OnPropertyChanged(() => SelectedGroup);
                if (reportChanged)
                    OnPropertyChanged(() => SelectedReport);
                // Display events are raised only when the group really changed, and only after all
                // property notifications.
                if (groupChanged)
                    RaiseDisplayGroupChangeEvents();
            }
        }

        /// <summary>
        /// Selecting a group moves the category to the group's parent, cast to Category. A null
        /// group leaves the category unchanged but clears any report.
        /// </summary>
        private void UpdateGroup(GroupBase newGroup)
        {
            if (newGroup != _selectedGroup)
            {
                bool categoryChanged = false;
                bool reportChanged = false;

                if ((newGroup != null) && (_selectedCategory != newGroup.Parent))
                {
                    _selectedCategory = (Category) newGroup.Parent;
                    categoryChanged = true;
                }

                ReportGroup reports = newGroup as ReportGroup;
                if (reports != null)
                {
                    //
                    // Change the currently selected report when the newly selected group
                    // is report based. The report should be always the 1st report in the category
                    //
                    if (_selectedReport != reports.Reports[0])
                    {
                        _selectedReport = reports.Reports[0];
                        reportChanged = true;
                    }
                }
                else if (_selectedReport != null)
                {
                    _selectedReport = null;
                    reportChanged = true;
                }
                _selectedGroup = newGroup;
                if (categoryChanged)
                    OnPropertyChanged(() => SelectedCategory);
                OnPropertyChanged(() => SelectedGroup);
                if (reportChanged)
                    OnPropertyChanged(() => SelectedReport);
                // Display events are raised on every real group change, including a change to
                // null, where only the null DisplayOptionsEvent is published.
                RaiseDisplayGroupChangeEvents();
            }
        }

        /// <summary>
        /// A non-null report moves the group and category to it only when the current group is not
        /// a report group. A null report only clears the report.
        /// </summary>
        private void UpdateReport(Report newReport)
        {
            if (newReport != _selectedReport)
            {
                bool categoryChanged = false;
                bool groupChanged = false;

                if (newReport != null)
                {
                    //
                    // Change the currently selected group to the report's group if the
                    // currently selected group is not a report group
                    //
                    var reports = _selectedGroup as ReportGroup;
                    if (reports == null)
                    {
                        // The report's parent becomes the group, and that group's parent becomes
                        // the category if it differs from the current one.
                        _selectedGroup = newReport.Parent as ReportGroup;
                        groupChanged = true;
                        if (_selectedCategory != _selectedGroup.Parent)
                        {
                            _selectedCategory = _selectedGroup.Parent as Category;
                            categoryChanged = true;
                        }
                    }
                }

                _selectedReport = newReport;
                if (categoryChanged)
                    OnPropertyChanged(() => SelectedCategory);
                if (groupChanged)
                    OnPropertyChanged(() => SelectedGroup);
                OnPropertyChanged(() => SelectedReport);
                // Display events are raised even when the group did not change, so option displays
                // are republished on every report change.
                RaiseDisplayGroupChangeEvents();
            }
        }

        /// <summary>
        /// The null DisplayOptionsEvent is published first, so subscribers receive it before any
        /// display group, and also when no group is selected. For a selected group, Preview and
        /// Options are then routed to the mapped views, and each display group is published in the
        /// order ToDisplayGroups yields them.
        /// </summary>
        private void RaiseDisplayGroupChangeEvents()
        {
            _eventAggregator.GetEvent<DisplayOptionsEvent>().Publish(null);
            if (_selectedGroup != null)
            {
                SelectPreviewRegion(_groupTypeToPreviewType[_selectedGroup.GetType()]);
                SelectOptionsRegion(_groupTypeToOptionsType[_selectedGroup.GetType()]);
                foreach (IDisplayGroup displayGroup in _selectedGroup.ToDisplayGroups())
                {
                    _eventAggregator.GetEvent<DisplayOptionsEvent>().Publish(displayGroup);
                }
            }
        }

        /// <summary>
        /// An existing region is navigated by the view type's full name; otherwise the view is
        /// registered so the region shows it once it exists. Both branches then navigate Content to
        /// the Content view. This method and SelectOptionsRegion each request that navigation, so
        /// it happens twice per group change.
        /// </summary>
        private void SelectPreviewRegion(Type viewType)
        {
            if (_regionManager.Regions.ContainsRegionWithName("Preview"))
            {
                _regionManager.RequestNavigate("Preview", viewType.FullName);
            }
            else
            {
                _regionManager.RegisterViewWithRegion("Preview", viewType);  
            }
            _regionManager.RequestNavigate("Content", typeof (Content).FullName);
        }

        private void SelectOptionsRegion(Type viewType)
        {
            // Same pattern as SelectPreviewRegion, applied to the Options region.
            if (_regionManager.Regions.ContainsRegionWithName("Options"))
            {
                _regionManager.RequestNavigate("Options", viewType.FullName);
            }
            else
            {
                _regionManager.RegisterViewWithRegion("Options", viewType);
            }
            _regionManager.RequestNavigate("Content", typeof(Content).FullName);
        }

        /// <summary>
        /// Returns false when an earlier search for the same raw text is found in the search
        /// category and reselected. Returns true after a fresh search has been added. rawText only
        /// looks up and labels results; filterText and keywords drive the matching.
        /// </summary>
        public bool GlobalSearch(string rawText, string filterText, IEnumerable<ISearchKeyword> keywords)
        {
            Group foundResult;

            // First check if we previously found something in the results pane.
            if (SearchCategory != null)
            {
                foundResult = SearchCategory.Find(rawText);
                if (foundResult != null)
                {
                    SelectedGroup = foundResult;
                    return false;
                }
            }

            // Then look in the main navigation tree.
            List<SearchResultsPane> resultPanes = new List<SearchResultsPane>();
            
            // Walks the injected hierarchy's root rather than Hierarchy, so the search results
            // category itself is never searched.
            foreach (Category category in _navigationHierarchy.Root)
            {
                foreach (GroupBase group in category.Children)
                {
                    // Each group collects its own pane results and matching reports; a group with
                    // neither produces no result pane.
                    List<SearchResults> searchResultsList = new List<SearchResults>();
                    List<Report> reports = new List<Report>();

                    Group simpleGroup = group as Group;
                    if (simpleGroup != null)
                    {
                        foreach (Pane pane in simpleGroup.Panes)
                        {
                            SearchResults searchResults = SearchPane(pane, filterText, keywords);
                            if (searchResults != null)
                                searchResultsList.Add(searchResults);
                        }
                    }

                    ReportGroup reportGroup = group as ReportGroup;
                    if (reportGroup != null)
                    {
                        foreach (Report report in reportGroup.Reports)
                        {
                            // A report whose display name contains the filter text, ignoring case,
                            // is listed even when none of its panes match.
                            if ((!string.IsNullOrEmpty(filterText)) && (report.DisplayName.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0))
                            {
                                reports.Add(report);
                            }
                            foreach (Pane pane in report.Panes)
                            {
                                SearchResults searchResults = SearchPane(pane, filterText, keywords);
                                if (searchResults != null)
                                {
                                    // The Contains check lists a report once, even when several of
                                    // its panes match or its name already matched.
                                    if (!reports.Contains(report))
                                    {
                                        reports.Add(report);
                                    }

                                    // Build a new pane whose display name also names the report it belongs to
                                    string displayName = string.Format("{0} ({1})", pane.DisplayName, report.DisplayName);
                                    // For example, pane "Dimensions" in report "Summary" becomes
                                    // "Dimensions (Summary)". The copy carries the search results'
                                    // displayables, while the identifier, priority, default flag
                                    // and parent come from the original pane.
                                    Pane newPane = new Pane(Convert.ToInt32(pane.Identifier), displayName, pane.Priority, pane.IsDefault, searchResults.Displayables, pane.Parent);
                                    searchResultsList.Add(new SearchResults(newPane));
                                }
                            }
                        }
                    }

                    if (searchResultsList.Count > 0 || reports.Count > 0)
                    {
                        // The label joins the category and group display names with a backslash,
                        // for example "Drawing\Layout".
                        var resultsPane = new SearchResultsPane(category.DisplayName + "\\" + group.DisplayName, searchResultsList, reports, null);
                        resultPanes.Add(resultsPane);
                    }
                }
            }

            // Called even when resultPanes is empty, so every fresh search adds to the search
            // category.
            AddSearchResultsToHierarchy(rawText, resultPanes);

            return true;
        }

        /// <summary>
        /// Returns the whole pane, a named subset of its options, or null. Search data comes from
        /// the view locator resolved through the service locator.
        /// </summary>
        static SearchResults SearchPane(Pane pane, string filterText, IEnumerable<ISearchKeyword> keywords)
        {
            // We will only return something if it has some matches with our query.
            SearchResults searchResults = null;

            // Get the view and the search data.
            var viewLocator = ServiceLocator.Current.GetInstance<IViewLocator<IDisplayGroup>>();
            var searchData = viewLocator.GetSearchData(pane);

            // Check for additional search text.
            // This will match with anything, not just the options.
            bool matchesAdditionalInfo = false;
            bool searchKeywords = keywords.Count() != 0;
            bool hasFilterText = !string.IsNullOrEmpty(filterText);

            if (hasFilterText)
            {
                foreach (string text in searchData.AdditionalSearchText)
                {
                    if (text.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        matchesAdditionalInfo = true;
                        break;
                    }
                }
            }

            // Options are searched when keywords are given, or when the filter text missed the
            // additional text and option names may be searched. With keywords given, a pane whose
            // additional text matched still returns null if no option matches, because the else
            // branch is skipped. Example: filter "weld", no keywords and additional text "Welding"
            // skip the option search and return the whole pane.
            if (searchKeywords || (hasFilterText && !matchesAdditionalInfo && searchData.SearchOptionNames))
            {
                // Search just the options.
                List<IDisplayable> matches = new List<IDisplayable>();
                foreach (IDisplayable option in searchData.Options)
                {
                    if (MatchesSearchCriteria(option, filterText, keywords, searchData.SearchOptionNames))
                    {
                        matches.Add(option);
                        if (searchData.DisplayAllOptions)
                        {
                            // If all options are displayed, don't try getting more info
                            break;
                        }
                    }
                }

                // DisplayAllOptions decides the result's shape: the whole pane when all options
                // are shown, otherwise a result named after the pane that holds just the matched
                // options.
                if (matches.Count > 0)
                {
                    if (!searchData.DisplayAllOptions)
                    {
                        // Some options may have been hidden, so we will create a pane information instead
                        // of just directly passing the pane.
                        return new SearchResults(pane.DisplayName, matches.ToArray());
                    }
                    else
                    {
                        // Displays all options, so can just pass the pane to the preview
                        return new SearchResults(pane);
                    }
                }
            }
            else if (matchesAdditionalInfo)
            {
                return new SearchResults(pane);
            }

            return searchResults;
        }

        /// <summary>
        /// Reuses the existing search category or creates one. The root's children are then rebuilt
        /// from the injected hierarchy plus that category, so the category appears once, at the
        /// end, however many searches run.
        /// </summary>
        private void AddSearchResultsToHierarchy(string rawText, List<SearchResultsPane> resultPanes)
        {
            SearchResultsCategory cat = SearchCategory;
            if (cat == null)
                cat = new SearchResultsCategory("Search Results", _navigationRoot);
            Group newGroup = cat.AddSearchResults(rawText, resultPanes);

            IList<Category> cats = _navigationHierarchy.Root.ToList();
            cats.Add(cat);
            _navigationRoot.Children = new System.Collections.ObjectModel.ReadOnlyCollection<Category>(cats);

            // Hierarchy is raised before the selection changes, so bound views have the new
            // category list first. Selecting the category picks its first group, which the next
            // line then replaces with the group just added.
            OnPropertyChanged(() => Hierarchy);
            SelectedCategory = cat;
            SelectedGroup = newGroup;
        }

        /// <summary>
        /// True only if every applicable criterion holds. When name search is on and filter text is
        /// given, the display name must contain the filter text, ignoring case, and each keyword
        /// must match. Example: filter "scale" with keywords K1 and K2 rejects an option named
        /// "Drawing scale" if K2 fails; the loop stops at the first failing keyword.
        /// </summary>
        private static bool MatchesSearchCriteria(IDisplayable option, string filterText, IEnumerable<ISearchKeyword> keywords, bool searchDisplayName)
        {
            if (!(searchDisplayName && !string.IsNullOrEmpty(filterText)))
            {
                if (keywords.Count() == 0)
                {
                    // We have no keywords and no usable filter text, so nothing matches.
                    return false;
                }
            }
            
            bool isMatch = true;

            if (searchDisplayName && !string.IsNullOrEmpty(filterText))
                isMatch &= option.DisplayName.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0;

            foreach (ISearchKeyword keyword in keywords)
            {
                isMatch &= keyword.IsMatch(option);
                if (!isMatch)
                    break;
            }

            return isMatch;
        }
    }
}
