using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search
{
    /// <summary>
    /// How a display group takes part in a search.
    /// </summary>
    public interface ISearchData
    {
        /// <summary>True when option names are matched against the filter text.</summary>
        bool SearchOptionNames { get; }

        /// <summary>True when one matching option brings the whole group into the results.</summary>
        bool DisplayAllOptions { get; }

        /// <summary>Text that matches the whole group (its name and any extra text).</summary>
        ReadOnlyCollection<string> AdditionalSearchText { get; }

        ReadOnlyCollection<IDisplayable> Options { get; }
    }

    /// <summary>
    /// Search data built from the group itself: its display name and its displayables.
    /// </summary>
    public class SimpleSearchData : ISearchData
    {
        public SimpleSearchData(IDisplayGroup group, bool displayAllOptions, bool searchOptionNames)
        {
            DisplayAllOptions = displayAllOptions;
            SearchOptionNames = searchOptionNames;
            AdditionalSearchText = new ReadOnlyCollection<string>(new List<string> { group.DisplayName ?? "" });
            Options = group.Displayables;
        }

        public bool SearchOptionNames { get; private set; }

        public bool DisplayAllOptions { get; private set; }

        public ReadOnlyCollection<string> AdditionalSearchText { get; private set; }

        public ReadOnlyCollection<IDisplayable> Options { get; private set; }
    }

    /// <summary>
    /// A search keyword followed by free text, such as "at: pipe": the text after the keyword is
    /// the <see cref="FilterText"/> that derived classes match against. FilterText changes are
    /// notified, so the keyword's editor follows text typed in the search box.
    /// </summary>
    public abstract class TextSearchKeyword : ISearchKeyword, INotifyPropertyChanged
    {
        private string _filterText = "";

        protected TextSearchKeyword(string displayName, string keyword)
        {
            DisplayName = displayName;
            Keyword = keyword;
        }

        public event EventHandler<EventArgs> UpdateSearchText;

        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName { get; private set; }

        public string Keyword { get; private set; }

        /// <summary>The text after the keyword. Setting it raises UpdateSearchText.</summary>
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                value = (value ?? "").Trim();
                if (value == _filterText)
                    return;
                _filterText = value;
                RaiseFilterTextChanged();
                var handler = UpdateSearchText;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        public bool IsValid
        {
            get { return _filterText.Length > 0; }
        }

        public string SearchText
        {
            get { return IsValid ? Keyword + " " + _filterText : Keyword; }
        }

        /// <summary>
        /// Takes the text when the keyword is this one (case ignored); returns false otherwise.
        /// </summary>
        public bool ParseText(string keyword, string data)
        {
            if (keyword == null || !keyword.Trim().Equals(Keyword, StringComparison.OrdinalIgnoreCase))
                return false;
            string filterText = (data ?? "").Trim();
            if (filterText != _filterText)
            {
                _filterText = filterText;
                RaiseFilterTextChanged();
            }
            return true;
        }

        private void RaiseFilterTextChanged()
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs("FilterText"));
        }

        public abstract bool IsMatch(object target);
    }
}
