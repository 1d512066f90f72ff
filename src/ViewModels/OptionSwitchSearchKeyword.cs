/*
 * Holds an option-switch search term made of a switch number and nine checkable positions. It
 * writes the term as text such as "o: 12p1,3", reads it back from typed text, and filters options
 * with it. ParseText loads the number and positions without raising UpdateSearchText, while
 * setting OptionSwitch or toggling a position raises it so the owner can rebuild its search text.
 * IsMatch compares the stored switch and positions with the descriptor of an option's style
 * property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.Mvvm;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    internal class OptionSwitchSearchKeyword : BindableBase, ISearchKeyword
    {
        /// <summary>
        /// Starts SearchText and must equal the trimmed keyword, ignoring case, before ParseText
        /// will accept it.
        /// </summary>
        private readonly string _keyword = "o:";
        /// <summary>
        /// Separates the switch number from the position list, both when writing SearchText and in
        /// the parse pattern.
        /// </summary>
        private readonly string _positionKeyword = "p";

        private int _optionSwitch = 0;
        /// <summary>
        /// Set only while ParseText rewrites the nine positions one by one, so those changes do not
        /// each raise UpdateSearchText.
        /// </summary>
        private bool _updatingSwitchPositions;
        private readonly ObservableCollection<bool> _switchPositions;
        /// <summary>
        /// Nine false values that the collection and each parse start from; both copy them, so the
        /// shared array is never written.
        /// </summary>
        private static readonly bool[] _emptyPositionArray = new bool[9];

        public OptionSwitchSearchKeyword()
        {
            _switchPositions = new ObservableCollection<bool>(_emptyPositionArray);
            _switchPositions.CollectionChanged += OnSwitchPositionsChanged;
        }

        public bool IsValid
        {
            // A switch of 0 is the default and also the result of an empty or unparsable number.
            get { return _optionSwitch > 0; }
        }

        public event EventHandler<EventArgs> UpdateSearchText;

        public string Keyword
        {
            get { return _keyword; }
        }

        public string DisplayName
        {
            get
            {
                return Resources.OptionSwitchSearchKeywordName;
            }
        }

        /// <summary>
        /// Gets the option switch and positions in ISOGEN o: style syntax
        /// </summary>
        public string SearchText
        {
            get
            {
                string result = _keyword;
                // With no switch the text is just the keyword, and any checked positions are left
                // out.
                if (_optionSwitch > 0)
                {
                    result += " " + _optionSwitch;
                    string posText = "";
                    // Checked positions 1 and 3 build ",1,3", which becomes "p1,3" after the
                    // leading comma is dropped.
                    for (int idx = 0; idx < 9; idx++)
                    {
                        if (Positions.ElementAt(idx))
                            posText += "," + (idx + 1);
                    }
                    if (!string.IsNullOrEmpty(posText))
                        result += _positionKeyword + posText.Substring(1);
                }
                return result;
            }
        }

        public int OptionSwitch
        {
            get { return _optionSwitch; }
            set
            {
                if (value != _optionSwitch)
                {
                    _optionSwitch = value;
                    OnPropertyChanged(() => OptionSwitch);
                    RaiseUpdateSearchText();
                }
            }
        }

        public ObservableCollection<bool> Positions
        {
            get { return _switchPositions; }
        }

        public bool ParseText(string keyword, string data)
        {
            if (!keyword.Trim().Equals(_keyword, StringComparison.OrdinalIgnoreCase))
                return false;

            // Match a number
            const string optionswitch = @"(?<os>\d+)";
            // match a comma separated list of positions 1-9
            const string positions = @"(?:(?<pos>[1-9])(?:,(?<pos>[1-9]))*)";
            // Formatted with "o:" and "p", this accepts "12p1,3" or a bare "12", and because the
            // whole group is optional it also accepts nothing after the keyword.
            const string pattern = @"\s*" + "{0}" + @"\s*(?:(?:" + optionswitch + "{1}" + positions + @")|" +
                                   optionswitch + ")?";
            var regex = new Regex(string.Format(pattern, keyword.Trim(), _positionKeyword));

            // The pattern is not anchored at the end, so for "o:" and "12p1,3x" the trailing "x"
            // is ignored and 12 and positions 1 and 3 are still read.
            Match match = regex.Match(keyword.Trim() + data.Trim());
            if (match.Success)
            {
                int optionSwitch = 0;
                // A match with no number leaves the switch at 0, and TryParse also yields 0 when
                // the digits overflow an int.
                if(!string.IsNullOrEmpty(match.Groups["os"].Value))
                    int.TryParse(match.Groups["os"].Value, out optionSwitch);

                // Unlisted positions become false, so parsing replaces every earlier check instead
                // of adding to it.
                var newPositions = new List<bool>(_emptyPositionArray);
                if (!string.IsNullOrEmpty(match.Groups["pos"].Value))
                {
                    int idx;
                    foreach (Capture capture in match.Groups["pos"].Captures)
                    {
                        if (int.TryParse(capture.Value, out idx))
                        {
                            // The pattern only captures digits 1 to 9, so each index lands in 0 to
                            // 8.
                            idx--; // Convert to 0-based array indexes
                            if(idx >= 0 && idx < 9)
                                newPositions[idx] = true;
                        }
                    }
                }

                _updatingSwitchPositions = true;
                for (int idx = 0; idx < 9; idx++)
                {
                    _switchPositions[idx] = newPositions[idx];
                }
                _updatingSwitchPositions = false;

                // Written to the field rather than the property, so no UpdateSearchText is raised
                // for parsed text.
                _optionSwitch = optionSwitch;
            }
            // Raised even when the text did not match, in which case the old values are kept.
            OnPropertyChanged(() => OptionSwitch);
            return match.Success;
        }

        public bool IsMatch(object obj)
        {
            var match = false;
            var option = obj as Option;
            if (option != null)
            {
                // Gather details about the option
                var styleProperty = option.DisplayableItem as StyleProperty;
                if (styleProperty != null)
                {
                    // Only options whose style property has the same switch number can match; all
                    // other options are rejected.
                    match = styleProperty.Descriptor.ISOGENOptionSwitch == OptionSwitch;
                    if (match)
                    {
                        bool anyMatch = false;
                        bool noChecks = true;
                        for (int idx = 0; idx < 9; idx++)
                        {
                            if (Positions[idx])
                            {
                                int position = idx + 1;
                                // A checked position matches when it lies within the option's
                                // positions; for start 3 and length 2, positions 3 and 4 match.
                                anyMatch |= position >= styleProperty.Descriptor.ISOGENOptionSwitchPosition &&
                                            ((position - styleProperty.Descriptor.ISOGENOptionSwitchPosition) <
                                             styleProperty.Descriptor.ISOGENOptionSwitchLength);
                                noChecks = false;
                            }
                        }
                        // With no checked position any option on that switch matches; otherwise at
                        // least one checked position must fall in its range.
                        match &= noChecks || anyMatch;
                    }
                }
            }
            return match;
        }

        private void OnSwitchPositionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Skipped during ParseText so that text the user typed is not rewritten while it is
            // being read.
            if(!_updatingSwitchPositions)
                RaiseUpdateSearchText();
        }

        private void RaiseUpdateSearchText()
        {
            // Copied to a local so the handler cannot become null between the check and the call.
            var handler = UpdateSearchText;
            if (handler != null) handler(this, new EventArgs());
        }
    }
}
