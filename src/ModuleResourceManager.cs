/*
 * Manages the WPF resource dictionaries merged into the application's resources: a fixed set of
 * application dictionaries, plus the dictionaries of whichever registered theme is current.
 * Initialize subscribes to ChangeThemeEvent, so a published theme name reaches SetCurrentTheme,
 * and then merges the application dictionaries. Both kinds go through LoadResources, which records
 * every dictionary it creates in a separate list per kind, so that the clear methods remove only
 * those. Themes must be registered before SetCurrentTheme can find them by name. Dispose removes
 * both recorded sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Themes;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.ObjectModel;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel
{
    /// <summary>
    /// The one class is exported under both contracts, so theme switching and resource loading are
    /// done by the same code.
    /// </summary>
    [Export(typeof(IModuleResourceManager))]
    [Export(typeof(IThemeService))]
    internal class ModuleResourceManager : IThemeService, IModuleResourceManager, IDisposable
    {
        #region Private members

        private readonly IEventAggregator _eventAggregator;
        private readonly ReadOnlyCollection<Uri> _applicationResourceUris;
        /// <summary>
        /// Holds only dictionaries this instance created and merged. A dictionary that was already
        /// merged is moved but not added here, so the clear methods leave it in place.
        /// </summary>
        private readonly List<ResourceDictionary> _currentlyLoadedAppResources;
        private readonly List<ResourceDictionary> _currentlyLoadedThemeResources;
        private readonly List<ITheme> _registeredThemes;

        #endregion // Private members

        #region Public Props

        public ReadOnlyCollection<ITheme> Themes
        {
            get { return _registeredThemes.AsReadOnly(); }
        }

        public ITheme CurrentTheme { get; private set; }

        #endregion // Public Props

        #region Constructor

        [ImportingConstructor]
        public ModuleResourceManager(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _registeredThemes = new List<ITheme>();
            _currentlyLoadedThemeResources = new List<ResourceDictionary>();
            _currentlyLoadedAppResources = new List<ResourceDictionary>();

            // Order matters because later merged dictionaries take precedence for duplicate keys.
            // The first Uri is relative while the others are pack URIs, and a match needs the same
            // Source value.
            _applicationResourceUris = new ReadOnlyCollection<Uri>(
                new[]
                {
                    new Uri("/GalleryImages;component/Fonts.xaml", UriKind.Relative),
                    new Uri("pack://application:,,,/ISOGENControlPanel;component/Views/SearchKeywords.xaml", UriKind.Absolute),
                    new Uri("pack://application:,,,/ISOGENControlPanel;component/Views/GroupContainer.xaml", UriKind.Absolute),
                    new Uri("pack://application:,,,/ISOGENControlPanel;component/Views/OptionContainer.xaml", UriKind.Absolute),
                 });
        }

        #endregion // Constructor


        #region Public Methods

        public void Initialize()
        {
            // The event payload is a theme name. A name with no registered theme changes nothing.
            _eventAggregator.GetEvent<ChangeThemeEvent>().Subscribe((x) => { SetCurrentTheme(x); });
            LoadApplicationResources();
        }

        public void RegisterTheme(ITheme theme)
        {
            _registeredThemes.Add(theme);
        }

        /// <summary>
        /// Names are compared with string equality and the first match wins. With no match, both
        /// CurrentTheme and the merged resources stay as they were.
        /// </summary>
        public void SetCurrentTheme(string name)
        {
            foreach (var theme in _registeredThemes)
            {
                if (theme.Name == name)
                {
                    // Resources are swapped before CurrentTheme is updated. If loading throws,
                    // CurrentTheme still names the previous theme.
                    LoadThemeResources(theme);
                    CurrentTheme = theme;
                    break;
                }
            }
        }

        #endregion // Public Methods


        #region Private Methods

        private void LoadApplicationResources()
        {
            LoadResources(_applicationResourceUris, _currentlyLoadedAppResources);
        }

        /// <summary>
        /// For each Uri, one of three things happens: it is created and merged if absent, moved to
        /// the end if another owner merged it, or left alone if this list already holds it.
        /// </summary>
        private static void LoadResources(IEnumerable<Uri> resourceUris, List<ResourceDictionary> currentlyLoadedResources)
        {
            foreach (var sourceUri in resourceUris)
            {
                // Matching is by Source equality only, not by dictionary instance.
                if (!ContainsResource(Application.Current.Resources.MergedDictionaries, sourceUri))
                {
                    // Setting Source loads the dictionary's XAML at this point.
                    var dictionary = new ResourceDictionary() { Source = sourceUri };
                    currentlyLoadedResources.Add(dictionary);
                    Application.Current.Resources.MergedDictionaries.Add(dictionary);
                }
                else if (!ContainsResource(currentlyLoadedResources, sourceUri))
                {
                    // When resources already loaded once by another module
                    // For example, when a module holds onto a service and is loaded again
                    // the original resource gets unloaded. We want to move the resource to
                    // the end of the collection

                    var dictionary =
                        Application.Current.Resources.MergedDictionaries.First(x => x.Source == sourceUri);

                    // Removing and re-adding moves the dictionary to the end, so it again
                    // overrides the dictionaries merged before it.
                    Application.Current.Resources.MergedDictionaries.Remove(dictionary);
                    Application.Current.Resources.MergedDictionaries.Add(dictionary);
                }
            }
        }

        private void ClearApplicationResources()
        {
            _currentlyLoadedAppResources.ForEach(x => { Application.Current.Resources.MergedDictionaries.Remove(x); });
            _currentlyLoadedAppResources.Clear();
        }

        private void LoadThemeResources(ITheme theme)
        {
            // The old theme's dictionaries are removed first. A Uri shared by the old and new
            // themes is therefore no longer found and gets loaded again as a new dictionary.
            ClearCurrentThemeResources();
            LoadResources(theme.ResourceUris, _currentlyLoadedThemeResources);
        }

        private void ClearCurrentThemeResources()
        {
            _currentlyLoadedThemeResources.ForEach(x => { Application.Current.Resources.MergedDictionaries.Remove(x); });
            _currentlyLoadedThemeResources.Clear();
        }

        private static bool ContainsResource(IEnumerable<ResourceDictionary> dictionaries, Uri sourceUri)
        {
            // Returns true as soon as any dictionary has a matching Source. An empty sequence
            // gives false.
            var alreadyRegistered = dictionaries.FirstOrDefault(x => x.Source == sourceUri);
            return alreadyRegistered != null;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose(false) does nothing, so merged resources are removed only by an explicit Dispose
        /// call.
        /// </summary>
        ~ModuleResourceManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearApplicationResources();
                ClearCurrentThemeResources();
            }
        }

        #endregion
    }
}
