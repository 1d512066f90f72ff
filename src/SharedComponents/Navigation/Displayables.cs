using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation
{
    /// <summary>
    /// A style option: an &lt;Option Id="dotted.path"/&gt; element and the style property (or
    /// else the collection, or else the section) at that path.
    /// </summary>
    public class Option : IDisplayable
    {
        public Option(string id, string displayName, object displayableItem, object parent)
        {
            Id = id;
            DisplayName = displayName;
            DisplayableItem = displayableItem;
            Parent = parent;
        }

        /// <summary>The property path in the style.</summary>
        public string Id { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>The StyleProperty (or StyleCollectionNode, or StyleNode) at the path Id.</summary>
        public object DisplayableItem { get; private set; }

        public string PMObject
        {
            get { return Id; }
        }

        /// <summary>The pane holding the option.</summary>
        public object Parent { get; private set; }

        internal static Option LoadFromXElement(XElement element, IStyleModel model, Pane parent)
        {
            string id = HierarchyXml.Text(element, HierarchyXml.Id);
            string displayName = HierarchyXml.Text(element, HierarchyXml.DisplayName);
            StyleProperty property = model.GetStyleProperty(id);
            if (displayName.Length == 0)
                displayName = property == null ? id : property.Descriptor.DisplayName;
            // An option may also name a table (collection) or a section of the style.
            object item = property ?? (object)model.GetStyleCollection(id) ?? model.GetStyleNode(id);
            return new Option(id, displayName, item, parent);
        }

        public override string ToString()
        {
            return Id;
        }
    }

    /// <summary>
    /// An A-text: an &lt;AText Id="number"/&gt; element and the style's A-text of that number.
    /// </summary>
    public class AlternativeText : IDisplayable
    {
        public AlternativeText(int number, string displayName, AText text, object parent)
        {
            Id = number.ToString(CultureInfo.InvariantCulture);
            DisplayName = displayName;
            DisplayableItem = text;
            Parent = parent;
        }

        /// <summary>The A-text number.</summary>
        public string Id { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>The AText edited, from IStyleModel.GetAText(number).</summary>
        public object DisplayableItem { get; private set; }

        public string PMObject
        {
            get { return DisplayableItem == null ? "" : ((AText)DisplayableItem).Path; }
        }

        /// <summary>The pane holding the A-text.</summary>
        public object Parent { get; private set; }

        internal static AlternativeText LoadFromXElement(XElement element, IStyleModel model, Pane parent)
        {
            int number = HierarchyXml.Number(element, HierarchyXml.Id);
            string displayName = HierarchyXml.Text(element, HierarchyXml.DisplayName);
            AText text = model.GetAText(number);
            if (displayName.Length == 0)
                displayName = text == null ? number.ToString(CultureInfo.InvariantCulture) : text.DisplayName;
            return new AlternativeText(number, displayName, text, parent);
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// A report: a &lt;Report Name="..."/&gt; element, the style's report definition of that
    /// name, and the report's display groups (attribute contexts and panes, in document order).
    /// </summary>
    public class Report : IDisplayable
    {
        private readonly List<IDisplayGroup> _displayGroups = new List<IDisplayGroup>();

        private Report(string name, string displayName, ReportDefinition definition, string pmObject, object parent)
        {
            Id = name;
            DisplayName = displayName;
            ReportDefinition = definition;
            PMObject = pmObject;
            Parent = parent;
        }

        /// <summary>The report's name in the style.</summary>
        public string Id { get; private set; }

        public string DisplayName { get; private set; }

        public ReportDefinition ReportDefinition { get; private set; }

        public object DisplayableItem
        {
            get { return ReportDefinition; }
        }

        /// <summary>The style path all the report's settings start with.</summary>
        public string PMObject { get; private set; }

        /// <summary>The report group holding the report.</summary>
        public object Parent { get; private set; }

        /// <summary>Whether the report is produced; the report definition's IsEnabled.</summary>
        public bool IsEnabled
        {
            get { return ReportDefinition.IsEnabled; }
        }

        public IEnumerable<Pane> Panes
        {
            get { return _displayGroups.OfType<Pane>(); }
        }

        public IEnumerable<ReportAttribute> Attributes
        {
            get { return _displayGroups.OfType<ReportAttribute>(); }
        }

        /// <summary>The report's attribute groups and panes, in document order.</summary>
        internal IEnumerable<IDisplayGroup> DisplayGroups
        {
            get { return _displayGroups; }
        }

        internal void GetDisplayables(ICollection<IDisplayable> displayables, Predicate<IDisplayable> filter)
        {
            if (filter == null || filter(this))
                displayables.Add(this);
            foreach (Pane pane in Panes)
            {
                pane.GetDisplayables(displayables, filter);
            }
        }

        internal static Report LoadFromXElement(XElement element, IStyleModel model, ReportGroup parent)
        {
            string name = HierarchyXml.Text(element, HierarchyXml.Name);
            string displayName = HierarchyXml.Text(element, HierarchyXml.DisplayName);
            var definition = new ReportDefinition(model, name);
            string pmObject = HierarchyXml.Text(element, HierarchyXml.PMObject);
            var report = new Report(name, displayName.Length > 0 ? displayName : name, definition,
                                    pmObject.Length > 0 ? pmObject : definition.Path, parent);

            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName == HierarchyXml.Pane)
                    report._displayGroups.Add(Pane.LoadFromXElement(child, model, report));
                else if (child.Name.LocalName == HierarchyXml.Attributes)
                    report._displayGroups.Add(new ReportAttribute(
                        HierarchyXml.Text(child, HierarchyXml.Context),
                        HierarchyXml.Text(child, HierarchyXml.DisplayName),
                        report));
            }
            return report;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// The attribute (column) choice of a report for one POD context: an
    /// &lt;Attributes Context="..."/&gt; element. As a display group its identifier is the
    /// context and its one displayable is the report.
    /// </summary>
    public class ReportAttribute : IDisplayGroup
    {
        private static readonly IDisplayGroup[] NoSubGroups = new IDisplayGroup[0];

        public ReportAttribute(string context, string displayName, Report report)
        {
            Context = context ?? "";
            DisplayName = displayName;
            Parent = report;
            Displayables = new ReadOnlyCollection<IDisplayable>(new List<IDisplayable> { report });
        }

        /// <summary>The POD context; empty for attributes of no specific context.</summary>
        public string Context { get; private set; }

        public string Identifier
        {
            get { return Context; }
        }

        public string DisplayName { get; private set; }

        /// <summary>The report.</summary>
        public object Parent { get; private set; }

        public ReadOnlyCollection<IDisplayable> Displayables { get; private set; }

        public IEnumerable<IDisplayGroup> SubGroups
        {
            get { return NoSubGroups; }
        }
    }
}
