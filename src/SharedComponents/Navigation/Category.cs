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
    /// A top-level entry of the navigation hierarchy: a &lt;Category&gt; element and its groups.
    /// </summary>
    public class Category : IHierarchyNode<GroupBase>
    {
        protected Category(string identifier, string displayName, object imageResourceKey, object parent)
        {
            Identifier = identifier;
            DisplayName = displayName;
            ImageResourceKey = imageResourceKey;
            Parent = parent;
            Children = new ReadOnlyCollection<GroupBase>(new List<GroupBase>());
        }

        public string Identifier { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>The resource key of the category's image (the Image attribute).</summary>
        public object ImageResourceKey { get; private set; }

        /// <summary>The hierarchy (or root) holding the category.</summary>
        public object Parent { get; private set; }

        public ReadOnlyCollection<GroupBase> Children { get; protected set; }

        /// <summary>
        /// Builds a category from a &lt;Category&gt; element. Its Group, ReportGroup and
        /// IsogenReportingGroup children become its groups, in document order.
        /// </summary>
        public static Category LoadFromXElement(XElement element, IStyleModel model, INavigationHierarchy parent)
        {
            var category = new Category(
                HierarchyXml.Text(element, HierarchyXml.Identifier),
                HierarchyXml.Text(element, HierarchyXml.DisplayName),
                HierarchyXml.Text(element, HierarchyXml.Image),
                parent);

            category.Children = new ReadOnlyCollection<GroupBase>(
                element.Elements()
                       .Select(child => GroupBase.LoadFromXElement(child, model, category))
                       .Where(group => group != null)
                       .ToList());
            return category;
        }

        /// <summary>
        /// Adds the displayables of every group that match the filter (all when null).
        /// </summary>
        public void GetDisplayables(ICollection<IDisplayable> displayables, Predicate<IDisplayable> filter = null)
        {
            foreach (GroupBase group in Children)
            {
                group.GetDisplayables(displayables, filter);
            }
        }
    }

    /// <summary>
    /// The root of the displayed hierarchy: the style, whose children are the categories.
    /// </summary>
    public class StyleRoot : IHierarchyNode<Category>
    {
        public StyleRoot(string name)
        {
            DisplayName = name;
            Children = new ReadOnlyCollection<Category>(new List<Category>());
        }

        /// <summary>The style's name.</summary>
        public string DisplayName { get; private set; }

        public ReadOnlyCollection<Category> Children { get; set; }
    }

    /// <summary>
    /// Element and attribute names of NavigationHierarchy.xml, and reading helpers.
    /// </summary>
    internal static class HierarchyXml
    {
        public const string Group = "Group";
        public const string ReportGroup = "ReportGroup";
        public const string IsogenReportingGroup = "IsogenReportingGroup";
        public const string Pane = "Pane";
        public const string Option = "Option";
        public const string AText = "AText";
        public const string Report = "Report";
        public const string Attributes = "Attributes";

        public const string Identifier = "Identifier";
        public const string DisplayName = "DisplayName";
        public const string Image = "Image";
        public const string Priority = "Priority";
        public const string IsDefault = "IsDefault";
        public const string Id = "Id";
        public const string Name = "Name";
        public const string Context = "Context";
        public const string PMObject = "PMObject";

        /// <summary>The attribute's value, or "" when it is absent.</summary>
        public static string Text(XElement element, string attribute)
        {
            XAttribute a = element.Attribute(attribute);
            return a == null ? "" : a.Value;
        }

        /// <summary>The attribute's integer value; absent means 0, anything else non-numeric throws.</summary>
        public static int Number(XElement element, string attribute)
        {
            XAttribute a = element.Attribute(attribute);
            if (a == null)
                return 0;
            int value;
            if (!int.TryParse(a.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                throw new FormatException(string.Format("{0}: attribute {1} is not a number: {2}", element.Name, attribute, a.Value));
            return value;
        }

        /// <summary>True when the attribute is "true" (case ignored) or "1".</summary>
        public static bool Flag(XElement element, string attribute)
        {
            string value = Text(element, attribute).Trim();
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
