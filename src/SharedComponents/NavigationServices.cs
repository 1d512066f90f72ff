using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents
{
    /// <summary>
    /// A group of displayables shown together on the options page (a pane, the list of reports,
    /// a report's attribute context, a search result).
    /// </summary>
    public interface IDisplayGroup
    {
        /// <summary>
        /// A number for panes ("-1" for the list of reports); a report's attribute group carries
        /// its POD context name instead ("" for no specific context).
        /// </summary>
        string Identifier { get; }

        string DisplayName { get; }

        ReadOnlyCollection<IDisplayable> Displayables { get; }

        IEnumerable<IDisplayGroup> SubGroups { get; }
    }

    /// <summary>
    /// The navigation hierarchy loaded from NavigationHierarchy.xml against the current style.
    /// </summary>
    public interface INavigationHierarchy
    {
        ReadOnlyCollection<Category> Root { get; }

        /// <summary>
        /// Adds every displayable of the hierarchy that matches the filter (all when null).
        /// </summary>
        void GetDisplayables(ICollection<IDisplayable> displayables, Predicate<IDisplayable> filter = null);
    }

    /// <summary>
    /// The selection in the navigation hierarchy. Raises PropertyChanged for "Hierarchy",
    /// "SelectedCategory", "SelectedGroup" and "SelectedReport".
    /// </summary>
    public interface INavigationStateService : INotifyPropertyChanged
    {
        IHierarchyNode<Category> Hierarchy { get; }

        Category SelectedCategory { get; set; }

        int SelectedCategoryIndex { get; set; }

        GroupBase SelectedGroup { get; set; }

        Report SelectedReport { get; set; }

        int SelectedGroupIndex { get; set; }

        /// <summary>
        /// Searches the hierarchy and selects the results; returns true when a new results group
        /// was added.
        /// </summary>
        bool GlobalSearch(string rawText, string filterText, IEnumerable<ISearchKeyword> keywords);
    }
}
