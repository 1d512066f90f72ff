// Stand-in for Prism 5 (Microsoft.Practices.Prism.Regions single-active region on a ContentControl): written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// A region hosted by a ContentControl: the active view is the control's content.
    /// </summary>
    internal sealed class Region : IRegion
    {
        private readonly List<object> _views = new List<object>();
        private object _activeView;
        private ContentControl _host;

        public Region(string name, ContentControl host)
        {
            Name = name;
            Host = host;
        }

        public string Name { get; private set; }

        public IEnumerable<object> Views
        {
            get { return _views.ToList(); }
        }

        public IEnumerable<object> ActiveViews
        {
            get { return _activeView == null ? new object[0] : new[] { _activeView }; }
        }

        /// <summary>
        /// The control that shows the active view. A new host (the same region name marked on a
        /// new control) takes the view over from the old one.
        /// </summary>
        public ContentControl Host
        {
            get { return _host; }
            set
            {
                if (_host != null && _host != value && _host.Content == _activeView)
                {
                    _host.Content = null;
                }

                _host = value;
                ShowActiveView();
            }
        }

        /// <summary>Adds the view (once); it becomes active when nothing is active.</summary>
        public void Add(object view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (!_views.Contains(view))
            {
                _views.Add(view);
            }

            if (_activeView == null)
            {
                Activate(view);
            }
        }

        public void Activate(object view)
        {
            if (!_views.Contains(view))
            {
                throw new ArgumentException("The view is not in region '" + Name + "'.", "view");
            }

            _activeView = view;
            ShowActiveView();
        }

        public void Deactivate(object view)
        {
            if (view != null && view == _activeView)
            {
                _activeView = null;
                ShowActiveView();
            }
        }

        private void ShowActiveView()
        {
            if (_host != null)
            {
                _host.Content = _activeView;
            }
        }
    }
}
