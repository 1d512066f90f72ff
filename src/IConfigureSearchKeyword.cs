/*
 * Search keyword with the prefix "ic:" that matches an Option when its Id contains the typed
 * filter text, ignoring case; any other target never matches.
 */
using System;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel
{
    /// <summary>
    /// Represents a "ic:" search keyword.
    /// </summary>
    class IConfigureSearchKeyword : TextSearchKeyword
    {
        public IConfigureSearchKeyword()
            : base(Resources.IConfigureSearchKeywordName, "ic:")
        {
        }

        public override bool IsMatch(object target)
        {
            bool isMatch = false;

            Option option = target as Option;

            if (option != null)
            {                                
                // IndexOf with OrdinalIgnoreCase finds the filter anywhere in the Id, so "ic:abc"
                // matches an Id of "XABCY".
                isMatch = option.Id.IndexOf(FilterText, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            return isMatch;
        }
    }
}
