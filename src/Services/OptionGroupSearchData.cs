/*
 * Gathers what a search can match for one option group. The additional search text is the group's
 * display name plus localized strings, looked up by key in a resources file of the assembly that
 * holds the edit provider's implementation. The searchable options are the group's displayables.
 * All values are fixed at construction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Resources;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services
{
    public class OptionGroupSearchData : ISearchData
    {
        public OptionGroupSearchData(IDisplayGroup group, Lazy<IOptionGroupEditProvider, IOptionGroupEditProviderMetadata> provider, bool searchOptionNames)
        {
            var textList = new List<string>();
            textList.Add(group.DisplayName);

            // The provider's Lazy value is created only when searchable keys exist, because its
            // assembly is needed to locate the resources.
            if (provider.Metadata.SearchableText.Length > 0)
            {
                Assembly assembly = provider.Value.GetType().Assembly;

                string[] resourceNames = assembly.GetManifestResourceNames();
                // The resources file is the one that is not the compiled XAML (".g.resources"),
                // whatever the order of the names.
                string baseName = Array.Find(resourceNames, n => n.EndsWith(".resources") && !n.EndsWith(".g.resources"));

                // The ResourceManager expects the base name without the ".resources" extension.
                if (baseName.EndsWith(".resources"))
                    baseName = baseName.Remove(baseName.Length - ".resources".Length);

                // GetString resolves each key for the current UI culture; the strings follow the
                // display name in AdditionalSearchText.
                var resourceManager = new ResourceManager(baseName, assembly);

                foreach (string resourceKey in provider.Metadata.SearchableText)
                {
                    textList.Add(resourceManager.GetString(resourceKey));
                }
            }
            AdditionalSearchText = new ReadOnlyCollection<string>(textList);
            Options = group.Displayables;
            SearchOptionNames = searchOptionNames;
        }

        public bool SearchOptionNames { get; private set; }
        /// <summary>
        /// Always true, so a pane's option search stops at the first matching option and returns
        /// the whole pane.
        /// </summary>
        public bool DisplayAllOptions { get { return true; } }
        public ReadOnlyCollection<string> AdditionalSearchText { get; private set; }
        public ReadOnlyCollection<IDisplayable> Options { get; private set; }
    }
}
