using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Controls.SearchBox
{
    /// <summary>
    /// Search text box with recent searches and keyword editors. The text is plain filter text
    /// followed by keyword parts such as "o: 12p1,3" or "ic: text"; Enter, the search button or
    /// picking a recent search runs <see cref="SearchCommand"/> with a <see cref="SearchCriteria"/>.
    /// A keyword changed in its editor rewrites its part of the text.
    /// </summary>
    public partial class SearchBox : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(SearchBox),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        public static readonly DependencyProperty SearchCommandProperty = DependencyProperty.Register(
            "SearchCommand", typeof(ICommand), typeof(SearchBox), new PropertyMetadata(null));

        public static readonly DependencyProperty KeywordsProperty = DependencyProperty.Register(
            "Keywords", typeof(IEnumerable), typeof(SearchBox), new PropertyMetadata(null, OnKeywordsChanged));

        public static readonly DependencyProperty RecentSearchesProperty = DependencyProperty.Register(
            "RecentSearches", typeof(IEnumerable), typeof(SearchBox), new PropertyMetadata(null));

        /// <summary>Set while the box writes its own text, so the text is not parsed back.</summary>
        private bool _writingText;

        public SearchBox()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ICommand SearchCommand
        {
            get { return (ICommand)GetValue(SearchCommandProperty); }
            set { SetValue(SearchCommandProperty, value); }
        }

        /// <summary>The keywords the text can hold (ISearchKeyword items).</summary>
        public IEnumerable Keywords
        {
            get { return (IEnumerable)GetValue(KeywordsProperty); }
            set { SetValue(KeywordsProperty, value); }
        }

        public IEnumerable RecentSearches
        {
            get { return (IEnumerable)GetValue(RecentSearchesProperty); }
            set { SetValue(RecentSearchesProperty, value); }
        }

        private IEnumerable<ISearchKeyword> KeywordList
        {
            get { return Keywords == null ? Enumerable.Empty<ISearchKeyword>() : Keywords.OfType<ISearchKeyword>(); }
        }

        /// <summary>
        /// Splits the text at each keyword that starts a word: the text before the first keyword
        /// is the filter text, and each keyword parses the text up to the next keyword. Keywords
        /// missing from the text are reset with empty data. Only valid keywords are returned.
        /// </summary>
        internal static SearchCriteria Parse(string text, IEnumerable<ISearchKeyword> keywords)
        {
            text = text ?? "";
            var all = keywords.ToList();
            string filterText;
            var found = Split(text, all, out filterText);

            var valid = new List<ISearchKeyword>();
            for (int i = 0; i < found.Count; i++)
            {
                ISearchKeyword keyword = found[i].Value;
                int start = found[i].Key + keyword.Keyword.Length;
                int end = i + 1 < found.Count ? found[i + 1].Key : text.Length;
                if (keyword.ParseText(keyword.Keyword, text.Substring(start, end - start)) && keyword.IsValid && !valid.Contains(keyword))
                {
                    valid.Add(keyword);
                }
            }

            foreach (var keyword in all.Where(k => found.All(f => f.Value != k)))
            {
                keyword.ParseText(keyword.Keyword, "");
            }

            return new SearchCriteria(text, filterText, valid);
        }

        /// <summary>The keyword positions in text order, and the filter text before the first.</summary>
        private static List<KeyValuePair<int, ISearchKeyword>> Split(string text, IEnumerable<ISearchKeyword> keywords, out string filterText)
        {
            var found = new List<KeyValuePair<int, ISearchKeyword>>();
            foreach (var keyword in keywords)
            {
                int index = IndexOfWord(text, keyword.Keyword, 0);
                while (index >= 0)
                {
                    found.Add(new KeyValuePair<int, ISearchKeyword>(index, keyword));
                    index = IndexOfWord(text, keyword.Keyword, index + keyword.Keyword.Length);
                }
            }
            found.Sort((a, b) => a.Key.CompareTo(b.Key));
            filterText = (found.Count > 0 ? text.Substring(0, found[0].Key) : text).Trim();
            return found;
        }

        private static int IndexOfWord(string text, string word, int startIndex)
        {
            if (string.IsNullOrEmpty(word) || startIndex >= text.Length)
            {
                return -1;
            }

            int index = text.IndexOf(word, startIndex, StringComparison.OrdinalIgnoreCase);
            while (index > 0 && !char.IsWhiteSpace(text[index - 1]))
            {
                index = index + 1 < text.Length ? text.IndexOf(word, index + 1, StringComparison.OrdinalIgnoreCase) : -1;
            }
            return index;
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (SearchBox)d;
            if (!box._writingText)
            {
                // Keeps the keyword editors in step with what is typed.
                Parse((string)e.NewValue, box.KeywordList);
            }
        }

        private static void OnKeywordsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (SearchBox)d;
            if (e.OldValue != null)
            {
                foreach (var keyword in ((IEnumerable)e.OldValue).OfType<ISearchKeyword>())
                {
                    keyword.UpdateSearchText -= box.OnKeywordUpdateSearchText;
                }
            }
            if (e.NewValue != null)
            {
                foreach (var keyword in ((IEnumerable)e.NewValue).OfType<ISearchKeyword>())
                {
                    keyword.UpdateSearchText += box.OnKeywordUpdateSearchText;
                }
            }
        }

        /// <summary>Rewrites the text as the filter text followed by every valid keyword.</summary>
        private void OnKeywordUpdateSearchText(object sender, EventArgs e)
        {
            string filterText;
            Split(Text ?? "", KeywordList, out filterText);
            var parts = new List<string>();
            if (filterText.Length > 0)
            {
                parts.Add(filterText);
            }
            parts.AddRange(KeywordList.Where(k => k.IsValid).Select(k => k.SearchText));

            _writingText = true;
            try
            {
                Text = string.Join(" ", parts);
            }
            finally
            {
                _writingText = false;
            }
        }

        private void RunSearch()
        {
            SearchCriteria criteria = Parse(Text, KeywordList);
            ICommand command = SearchCommand;
            if (command != null && command.CanExecute(criteria))
            {
                command.Execute(criteria);
            }
        }

        private void OnSearchClick(object sender, RoutedEventArgs e)
        {
            RunSearch();
        }

        private void OnSearchTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                RunSearch();
            }
        }

        private void OnRecentSearchSelected(object sender, SelectionChangedEventArgs e)
        {
            var recent = e.AddedItems.Count > 0 ? e.AddedItems[0] as string : null;
            if (recent != null)
            {
                Text = recent;
                RunSearch();
            }
        }
    }
}
