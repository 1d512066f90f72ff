using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation
{
    /// <summary>
    /// What a search found in one pane: the whole pane, or a new pane of just the matches.
    /// </summary>
    public class SearchResults
    {
        /// <summary>The whole pane matched.</summary>
        public SearchResults(Pane pane)
        {
            Pane = pane;
        }

        /// <summary>Only these displayables matched; they are shown in a pane of that name.</summary>
        public SearchResults(string displayName, IDisplayable[] displayables)
        {
            Pane = new Pane(0, displayName, 0, false, displayables, null);
        }

        /// <summary>The pane shown for the results.</summary>
        public Pane Pane { get; private set; }

        public string DisplayName
        {
            get { return Pane.DisplayName; }
        }

        public ReadOnlyCollection<IDisplayable> Displayables
        {
            get { return Pane.Displayables; }
        }
    }

    /// <summary>
    /// The results of one search within one group ("Category\Group"): the matching reports as
    /// displayables and the matching panes as sub-groups.
    /// </summary>
    public class SearchResultsPane : Pane
    {
        private readonly ReadOnlyCollection<IDisplayGroup> _subGroups;

        public SearchResultsPane(string displayName, List<SearchResults> results, List<Report> reports, object parent)
            : base(0, displayName, 0, false, reports, parent)
        {
            _subGroups = new ReadOnlyCollection<IDisplayGroup>(
                (results ?? new List<SearchResults>()).Select(r => (IDisplayGroup)r.Pane).ToList());
        }

        public override IEnumerable<IDisplayGroup> SubGroups
        {
            get { return _subGroups; }
        }
    }

    /// <summary>
    /// The category holding search results: one group per distinct search text.
    /// </summary>
    public class SearchResultsCategory : Category
    {
        /// <summary>Identifier of the search results category.</summary>
        private const string SearchResultsIdentifier = "SearchResults";

        private int _searchCount;

        public SearchResultsCategory(string displayName, StyleRoot parent)
            : base(SearchResultsIdentifier, displayName, string.Empty, parent)
        {
        }

        /// <summary>
        /// The group of an earlier search with this text (case ignored), or null.
        /// </summary>
        public Group Find(string rawText)
        {
            return Children.OfType<Group>().FirstOrDefault(
                g => string.Equals(g.DisplayName, rawText, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds a group named after the search text holding the result panes, and returns it. A
        /// group of an earlier search with the same text is replaced in place.
        /// </summary>
        public Group AddSearchResults(string rawText, List<SearchResultsPane> panes)
        {
            _searchCount++;
            var group = new Group(_searchCount.ToString(CultureInfo.InvariantCulture), rawText, this, panes);
            foreach (Pane pane in group.Panes)
            {
                pane.Parent = group;
            }

            var children = Children.ToList();
            int index = children.IndexOf(Find(rawText));
            if (index >= 0)
                children[index] = group;
            else
                children.Add(group);
            Children = new ReadOnlyCollection<GroupBase>(children);
            return group;
        }
    }
}
