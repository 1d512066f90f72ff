// Stand-in for the ProjectManagerNet library (Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling): written from this project's callers.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;

namespace Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling
{
    /// <summary>
    /// A section of a style (or one item of a collection) over its XML element. Properties are
    /// child elements holding text; they read and write dynamically by name (section.Path).
    /// </summary>
    public class PropertySection : DynamicObject
    {
        private readonly PropertySection _parent;
        private readonly string _name;
        private readonly string _collectionPath;
        private XElement _element;

        internal PropertySection(Style style, XElement root)
        {
            Style = style;
            _element = root;
            ConfigPath = string.Empty;
        }

        internal PropertySection(PropertySection parent, string name)
        {
            Style = parent.Style;
            _parent = parent;
            _name = name;
            _collectionPath = parent._collectionPath;
            ConfigPath = Combine(parent.ConfigPath, name);
        }

        internal PropertySection(PropertyCollection collection, XElement item)
        {
            Style = collection.Style;
            _parent = collection.Owner;
            _name = item.Name.LocalName;
            _element = item;
            _collectionPath = collection.Owner._collectionPath ?? collection.ContainerPath;
            Collection = collection;
            ConfigPath = Combine(collection.ConfigPath, collection.MemberName);
        }

        public Style Style { get; private set; }

        /// <summary>The collection this section is an item of, or null.</summary>
        public PropertyCollection Collection { get; private set; }

        /// <summary>Dotted path without collection indices (the configuration's path).</summary>
        public string ConfigPath { get; private set; }

        /// <summary>Dotted path with collection indices, e.g. "Supplementary.DataFiles.ISOGENFiles[1]".</summary>
        public string SectionPath
        {
            get
            {
                if (_parent == null)
                    return string.Empty;
                if (Collection == null)
                    return Combine(_parent.SectionPath, _name);
                return Combine(Collection.ContainerPath, _name) + "[" + Collection.IndexOf(_element) + "]";
            }
        }

        /// <summary>The element, created (with its parents) when create is true and it is missing.</summary>
        public XElement GetElement(bool create)
        {
            if (_element != null && (_element.Parent != null || _parent == null || Collection != null))
                return _element;
            XElement parent = _parent.GetElement(create);
            if (parent == null)
                return null;
            _element = parent.Element(_name);
            if (_element == null && create)
            {
                _element = new XElement(_name);
                parent.Add(_element);
            }
            return _element;
        }

        /// <summary>The names of the properties of this section: described ones first, then others found in the file.</summary>
        public IList<string> GetPropertyNames()
        {
            var names = Style.Configuration.GetMemberProperties(ConfigPath).Select(p => p.Name).ToList();
            XElement element = GetElement(false);
            if (element != null)
            {
                names.AddRange(element.Elements()
                    .Where(e => !e.HasElements && GetKind(e.Name.LocalName) == MemberKind.Property)
                    .Select(e => e.Name.LocalName).Where(n => !names.Contains(n)).Distinct().ToList());
            }
            return names;
        }

        public MemberKind GetKind(string name)
        {
            string path = Combine(ConfigPath, name);
            StyleConfiguration configuration = Style.Configuration;
            if (configuration.GetCollectionMember(path) != null)
                return MemberKind.Collection;
            if (configuration.IsSection(path))
                return MemberKind.Section;
            if (configuration.GetProperty(path) != null)
                return MemberKind.Property;
            XElement element = GetElement(false);
            XElement child = element == null ? null : element.Element(name);
            if (child == null)
                return MemberKind.None;
            return child.HasElements ? MemberKind.Section : MemberKind.Property;
        }

        /// <summary>The description of a property of this section, or null.</summary>
        public StyleConfigurationProperty GetPropertyConfiguration(string name)
        {
            return Style.Configuration.GetProperty(Combine(ConfigPath, name));
        }

        /// <summary>The text of a property; its configured default when the file has none; null when unknown.</summary>
        public string GetValue(string name)
        {
            XElement element = GetElement(false);
            XElement child = element == null ? null : element.Element(name);
            if (child != null)
                return child.Value;
            StyleConfigurationProperty property = GetPropertyConfiguration(name);
            return property == null ? null : property.DefaultValue;
        }

        public void SetValue(string name, string value)
        {
            value = value ?? string.Empty;
            XElement element = GetElement(true);
            XElement child = element.Element(name);
            if (child != null && child.Value == value)
                return;
            if (child == null)
                element.Add(new XElement(name, value));
            else
                child.Value = value;
            string path = Combine(SectionPath, name);
            Style.RaiseChanged(new StyleChangedEventArgs(StyleChangeKind.Property, path, _collectionPath ?? path, element, name));
        }

        public PropertySection OpenSection(string name)
        {
            return new PropertySection(this, name);
        }

        public PropertyCollection OpenCollection(string name)
        {
            string member = Style.Configuration.GetCollectionMember(Combine(ConfigPath, name));
            if (member == null)
            {
                XElement element = GetElement(false);
                XElement container = element == null ? null : element.Element(name);
                XElement first = container == null ? null : container.Elements().FirstOrDefault();
                if (first == null)
                    throw new ArgumentException("No collection " + Combine(SectionPath, name));
                member = first.Name.LocalName;
            }
            return new PropertyCollection(new PropertySection(this, name), member, _collectionPath);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            switch (GetKind(binder.Name))
            {
                case MemberKind.Section:
                    result = OpenSection(binder.Name);
                    return true;
                case MemberKind.Collection:
                    result = OpenCollection(binder.Name);
                    return true;
                case MemberKind.Property:
                    result = GetValue(binder.Name);
                    return true;
            }
            result = null;
            return false;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            SetValue(binder.Name, Convert.ToString(value, CultureInfo.InvariantCulture));
            return true;
        }

        internal static string Combine(string path, string name)
        {
            return string.IsNullOrEmpty(path) ? name : path + "." + name;
        }

        public enum MemberKind
        {
            None,
            Property,
            Section,
            Collection
        }
    }
}
