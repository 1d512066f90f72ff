// Stand-in for Prism 5 (Microsoft.Practices.Prism.Regions.RegionManager): written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Practices.ServiceLocation;

[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Regions")]
[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Interactivity.InteractionRequest")]

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Keeps the regions by name. A ContentControl becomes a region with the attached property
    /// <c>RegionManager.RegionName</c>; such regions belong to <see cref="Default"/>, which is the
    /// instance the start code hands to the container as IRegionManager. Views are resolved with
    /// <see cref="ServiceLocator.Current"/>.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private static readonly RegionManager DefaultManager = new RegionManager();

        private readonly RegionCollection _regions = new RegionCollection();

        /// <summary>Work asked for regions that do not exist yet, by region name, in call order.</summary>
        private readonly Dictionary<string, List<Action<Region>>> _pending = new Dictionary<string, List<Action<Region>>>();

        /// <summary>The manager that regions declared in XAML register with.</summary>
        public static RegionManager Default
        {
            get { return DefaultManager; }
        }

        public IRegionCollection Regions
        {
            get { return _regions; }
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public void RequestNavigate(string regionName, string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            WhenRegionExists(regionName, region => Navigate(region, source));
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (viewType == null)
            {
                throw new ArgumentNullException("viewType");
            }

            WhenRegionExists(regionName, region => region.Add(ServiceLocator.Current.GetInstance(viewType)));
            return this;
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentControl host = d as ContentControl;
            if (host == null)
            {
                // In this stub only a ContentControl can host a region; Prism also accepts
                // ItemsControl and Selector hosts through its region adapters.
                throw new InvalidOperationException("RegionManager.RegionName can only be set on a ContentControl.");
            }

            Default.RemoveHost((string)e.OldValue, host);
            // This stub creates the region as soon as the name is set, and always in Default;
            // Prism instead creates it later and registers it with the region manager set on the
            // control or on one of its ancestors.
            Default.AddHost((string)e.NewValue, host);
        }

        private static void Navigate(Region region, string source)
        {
            object view = region.Views.FirstOrDefault(v => v.GetType().FullName == source || v.GetType().Name == source);
            if (view == null)
            {
                view = ServiceLocator.Current.GetInstance<object>(source);
                region.Add(view);
            }

            region.Activate(view);
        }

        private void WhenRegionExists(string regionName, Action<Region> action)
        {
            if (regionName == null)
            {
                throw new ArgumentNullException("regionName");
            }

            Region region;
            if (_regions.TryGet(regionName, out region))
            {
                action(region);
                return;
            }

            List<Action<Region>> queue;
            if (!_pending.TryGetValue(regionName, out queue))
            {
                queue = new List<Action<Region>>();
                _pending[regionName] = queue;
            }

            queue.Add(action);
        }

        /// <summary>
        /// Makes the control the host of the named region (creating it if needed) and runs the work
        /// queued for that name.
        /// </summary>
        private void AddHost(string regionName, ContentControl host)
        {
            if (string.IsNullOrEmpty(regionName))
            {
                return;
            }

            Region region;
            if (_regions.TryGet(regionName, out region))
            {
                region.Host = host;
            }
            else
            {
                region = new Region(regionName, host);
                _regions.Add(region);
            }

            List<Action<Region>> queue;
            if (_pending.TryGetValue(regionName, out queue))
            {
                // The queue is dropped once it has run, so queued views reach only the first
                // region created under that name; Prism's view registry adds registered views to
                // every region later created with that name.
                _pending.Remove(regionName);
                foreach (Action<Region> action in queue)
                {
                    action(region);
                }
            }
        }

        private void RemoveHost(string regionName, ContentControl host)
        {
            Region region;
            if (!string.IsNullOrEmpty(regionName) && _regions.TryGet(regionName, out region) && region.Host == host)
            {
                region.Host = null;
                _regions.Remove(regionName);
            }
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, Region> _byName = new Dictionary<string, Region>();

            public IRegion this[string regionName]
            {
                get
                {
                    Region region;
                    if (!TryGet(regionName, out region))
                    {
                        throw new KeyNotFoundException("The region manager does not contain the " + regionName + " region.");
                    }

                    return region;
                }
            }

            public bool ContainsRegionWithName(string regionName)
            {
                return _byName.ContainsKey(regionName);
            }

            public bool TryGet(string regionName, out Region region)
            {
                return _byName.TryGetValue(regionName, out region);
            }

            public void Add(Region region)
            {
                _byName.Add(region.Name, region);
            }

            public void Remove(string regionName)
            {
                _byName.Remove(regionName);
            }

            public IEnumerator<IRegion> GetEnumerator()
            {
                return _byName.Values.Cast<IRegion>().ToList().GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
