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
    /// A titled block of options (and A-texts) on an options page.
    /// </summary>
    public class Pane : IDisplayGroup
    {
        private static readonly IDisplayGroup[] NoSubGroups = new IDisplayGroup[0];

        public Pane(int identifier, string displayName, int priority, bool isDefault, IEnumerable<IDisplayable> displayables, object parent)
        {
            Identifier = identifier.ToString(CultureInfo.InvariantCulture);
            DisplayName = displayName;
            Priority = priority;
            IsDefault = isDefault;
            Parent = parent;
            Displayables = new ReadOnlyCollection<IDisplayable>(displayables == null ? new List<IDisplayable>() : displayables.ToList());
        }

        public string Identifier { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>Panes of a group are shown by ascending priority.</summary>
        public int Priority { get; private set; }

        /// <summary>True for the pane shown first (expanded) on its page.</summary>
        public bool IsDefault { get; private set; }

        /// <summary>The group or report holding the pane.</summary>
        public object Parent { get; internal set; }

        public ReadOnlyCollection<IDisplayable> Displayables { get; private set; }

        public virtual IEnumerable<IDisplayGroup> SubGroups
        {
            get { return NoSubGroups; }
        }

        /// <summary>
        /// Adds the pane's displayables, and those of its sub-groups, that match the filter (all
        /// when null).
        /// </summary>
        public void GetDisplayables(ICollection<IDisplayable> displayables, Predicate<IDisplayable> filter = null)
        {
            foreach (IDisplayable displayable in Displayables)
            {
                if (filter == null || filter(displayable))
                    displayables.Add(displayable);
            }
            foreach (Pane pane in SubGroups.OfType<Pane>())
            {
                pane.GetDisplayables(displayables, filter);
            }
        }

        /// <summary>
        /// Builds a pane from a &lt;Pane&gt; element; its Option and AText children become its
        /// displayables, in document order.
        /// </summary>
        internal static Pane LoadFromXElement(XElement element, IStyleModel model, object parent)
        {
            var pane = new Pane(
                HierarchyXml.Number(element, HierarchyXml.Identifier),
                HierarchyXml.Text(element, HierarchyXml.DisplayName),
                HierarchyXml.Number(element, HierarchyXml.Priority),
                HierarchyXml.Flag(element, HierarchyXml.IsDefault),
                null,
                parent);

            var displayables = new List<IDisplayable>();
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName == HierarchyXml.Option)
                    displayables.Add(Option.LoadFromXElement(child, model, pane));
                else if (child.Name.LocalName == HierarchyXml.AText)
                    displayables.Add(AlternativeText.LoadFromXElement(child, model, pane));
            }
            pane.Displayables = new ReadOnlyCollection<IDisplayable>(displayables);
            return pane;
        }
    }
}
