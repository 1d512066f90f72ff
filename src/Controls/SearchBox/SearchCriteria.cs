using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Controls.SearchBox
{
    /// <summary>
    /// What the search box hands to its search command: the raw text, the plain filter text in
    /// front of the first keyword, and the valid keywords parsed from the text.
    /// </summary>
    public class SearchCriteria
    {
        public SearchCriteria(string text, string filterText, IList<ISearchKeyword> keywords)
        {
            Text = text ?? "";
            FilterText = filterText ?? "";
            Keywords = new ReadOnlyCollection<ISearchKeyword>(keywords ?? new List<ISearchKeyword>());
        }

        public string Text { get; private set; }

        public string FilterText { get; private set; }

        public ReadOnlyCollection<ISearchKeyword> Keywords { get; private set; }
    }
}
