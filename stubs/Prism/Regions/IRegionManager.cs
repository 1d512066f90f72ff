// Stand-in for Prism 5 (Microsoft.Practices.Prism.Regions.IRegionManager, IRegionCollection, IRegion): written from this project's callers.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Named places in the views where other views are shown. A view is named by its full type
    /// name (the MEF contract it is exported under).
    /// </summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>
        /// Shows the view named <paramref name="source"/> in the region: the one the region holds
        /// already, or else a new one from the container. When the region does not exist yet, this
        /// is done once it is created.
        /// </summary>
        void RequestNavigate(string regionName, string source);

        /// <summary>
        /// Adds a view of <paramref name="viewType"/> from the container to the region (shown if
        /// the region shows nothing), now or, when the region does not exist yet, once it is created.
        /// </summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        /// <exception cref="KeyNotFoundException">No region has that name.</exception>
        IRegion this[string regionName] { get; }

        bool ContainsRegionWithName(string regionName);
    }

    /// <summary>A region: the views it holds, of which at most one is active (shown).</summary>
    public interface IRegion
    {
        string Name { get; }

        IEnumerable<object> Views { get; }

        IEnumerable<object> ActiveViews { get; }

        /// <exception cref="ArgumentException">The view is not in the region.</exception>
        void Activate(object view);

        /// <summary>Stops showing the view if it is the active one; it stays in the region.</summary>
        void Deactivate(object view);
    }
}
