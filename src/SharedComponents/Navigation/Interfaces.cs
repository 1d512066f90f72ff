using System;
using System.Collections.ObjectModel;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation
{
    /// <summary>
    /// An item of the navigation hierarchy that is edited on its own: an option, an A-text or a
    /// report.
    /// </summary>
    public interface IDisplayable
    {
        /// <summary>The id of the item (an option's property path, an A-text's number, a report's name).</summary>
        string Id { get; }

        string DisplayName { get; }

        /// <summary>The model object edited: a StyleProperty, AText or ReportDefinition.</summary>
        object DisplayableItem { get; }

        /// <summary>The style path of the setting, used to export and compare changes.</summary>
        string PMObject { get; }

        /// <summary>The node holding this one.</summary>
        object Parent { get; }
    }

    /// <summary>
    /// A node of the hierarchy with children.
    /// </summary>
    public interface IHierarchyNode<T>
    {
        ReadOnlyCollection<T> Children { get; }
    }

    /// <summary>
    /// A keyword of the search box, such as "o:" or "at:", that matches displayables.
    /// </summary>
    public interface ISearchKeyword
    {
        /// <summary>True when the keyword has enough text to search with.</summary>
        bool IsValid { get; }

        /// <summary>Raised when the keyword's own settings change the search text.</summary>
        event EventHandler<EventArgs> UpdateSearchText;

        string Keyword { get; }

        string DisplayName { get; }

        /// <summary>The keyword and its data as typed in the search box.</summary>
        string SearchText { get; }

        /// <summary>Reads the data typed after the keyword; false when the keyword is not this one.</summary>
        bool ParseText(string keyword, string data);

        bool IsMatch(object obj);
    }
}
