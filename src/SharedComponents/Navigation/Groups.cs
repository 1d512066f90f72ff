using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.ServiceLocation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation
{
    /// <summary>
    /// A group of a category: what the user selects to see a page of options.
    /// </summary>
    public abstract class GroupBase
    {
        protected GroupBase(string identifier, string displayName, object parent)
        {
            Identifier = identifier;
            DisplayName = displayName;
            Parent = parent;
            Panes = new ReadOnlyCollection<Pane>(new List<Pane>());
        }

        public string Identifier { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>The category holding the group.</summary>
        public object Parent { get; private set; }

        /// <summary>The group's panes, in document order.</summary>
        public ReadOnlyCollection<Pane> Panes { get; protected set; }

        /// <summary>
        /// The display groups shown on the options page for this group: its panes, ordered by
        /// priority (document order among equal priorities).
        /// </summary>
        public virtual IEnumerable<IDisplayGroup> ToDisplayGroups()
        {
            return Panes.OrderBy(pane => pane.Priority).Cast<IDisplayGroup>().ToList();
        }

        /// <summary>
        /// Adds the displayables under this group that match the filter (all when null).
        /// </summary>
        public virtual void GetDisplayables(ICollection<IDisplayable> displayables, Predicate<IDisplayable> filter = null)
        {
            foreach (Pane pane in Panes)
            {
                pane.GetDisplayables(displayables, filter);
            }
        }

        /// <summary>
        /// Builds the group an element describes; returns null for an element that is no group.
        /// </summary>
        internal static GroupBase LoadFromXElement(XElement element, IStyleModel model, Category parent)
        {
            string identifier = HierarchyXml.Text(element, HierarchyXml.Identifier);
            string displayName = HierarchyXml.Text(element, HierarchyXml.DisplayName);
            GroupBase group;
            switch (element.Name.LocalName)
            {
                case HierarchyXml.Group:
                    group = new Group(identifier, displayName, parent);
                    break;
                case HierarchyXml.IsogenReportingGroup:
                    group = new IsogenReportingGroup(identifier, displayName, parent);
                    break;
                case HierarchyXml.ReportGroup:
                    var reportGroup = new ReportGroup(identifier, displayName, parent);
                    reportGroup.LoadReports(element, model);
                    group = reportGroup;
                    break;
                default:
                    return null;
            }

            group.Panes = new ReadOnlyCollection<Pane>(
                element.Elements(HierarchyXml.Pane).Select(e => Pane.LoadFromXElement(e, model, group)).ToList());
            return group;
        }
    }

    /// <summary>
    /// A group of option panes.
    /// </summary>
    public class Group : GroupBase
    {
        public Group(string identifier, string displayName, object parent, IEnumerable<Pane> panes = null)
            : base(identifier, displayName, parent)
        {
            if (panes != null)
            {
                Panes = new ReadOnlyCollection<Pane>(panes.ToList());
            }
        }
    }

    /// <summary>
    /// The group of ISOGEN reporting settings; it has its own preview and options views.
    /// </summary>
    public class IsogenReportingGroup : GroupBase
    {
        public IsogenReportingGroup(string identifier, string displayName, object parent)
            : base(identifier, displayName, parent)
        {
        }
    }

    /// <summary>
    /// A group of reports. Its options page shows the list of reports, then the display groups
    /// of the selected report, then the group's own panes.
    /// </summary>
    public class ReportGroup : GroupBase
    {
        /// <summary>Identifier of the display group listing the reports.</summary>
        private const int ReportsPaneIdentifier = -1;

        private Pane _reportsPane;

        public ReportGroup(string identifier, string displayName, object parent)
            : base(identifier, displayName, parent)
        {
            SetReports(new List<Report>());
        }

        public ReadOnlyCollection<Report> Reports { get; private set; }

        public override IEnumerable<IDisplayGroup> ToDisplayGroups()
        {
            if (Reports.Count == 0)
                return base.ToDisplayGroups();

            var groups = new List<IDisplayGroup> { _reportsPane };
            groups.AddRange(SelectedReport().DisplayGroups);
            groups.AddRange(base.ToDisplayGroups());
            return groups;
        }

        public override void GetDisplayables(ICollection<IDisplayable> displayables, Predicate<IDisplayable> filter = null)
        {
            foreach (Report report in Reports)
            {
                report.GetDisplayables(displayables, filter);
            }
            base.GetDisplayables(displayables, filter);
        }

        internal void LoadReports(XElement element, IStyleModel model)
        {
            SetReports(element.Elements(HierarchyXml.Report).Select(e => Report.LoadFromXElement(e, model, this)).ToList());
        }

        private void SetReports(List<Report> reports)
        {
            Reports = new ReadOnlyCollection<Report>(reports);
            _reportsPane = new Pane(ReportsPaneIdentifier, DisplayName, 0, true, reports, this);
        }

        /// <summary>
        /// The navigation's selected report when it is one of this group's, else the first report.
        /// </summary>
        private Report SelectedReport()
        {
            Report selected = null;
            IServiceLocator locator = ServiceLocator.Current;
            if (locator != null)
            {
                try
                {
                    INavigationStateService state = locator.GetInstance<INavigationStateService>();
                    selected = state == null ? null : state.SelectedReport;
                }
                catch (ActivationException)
                {
                    selected = null;
                }
            }
            return selected != null && Reports.Contains(selected) ? selected : Reports[0];
        }
    }
}
