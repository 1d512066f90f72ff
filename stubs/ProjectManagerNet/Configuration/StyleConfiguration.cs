// Stand-in for the ProjectManagerNet library (Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration): written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration
{
    /// <summary>
    /// The description of an alternative text (A-text): ISOGEN id, name and default text.
    /// </summary>
    public class StyleConfigurationAText
    {
        internal StyleConfigurationAText(XElement element)
        {
            Id = (int)element.Attribute("Id");
            DisplayName = (string)element.Attribute("DisplayName") ?? Id.ToString();
            DefaultText = (string)element.Attribute("Default") ?? string.Empty;
            Deprecated = (bool?)element.Attribute("Deprecated") ?? false;
        }

        public int Id { get; private set; }
        public string DisplayName { get; private set; }
        public string DefaultText { get; private set; }
        public bool Deprecated { get; private set; }
    }

    /// <summary>
    /// The style configuration file: every property (by dotted path without indices), every
    /// collection (container path and member element name), the A-texts and the attribute maps.
    /// </summary>
    public class StyleConfiguration
    {
        private readonly Dictionary<string, StyleConfigurationProperty> _properties = new Dictionary<string, StyleConfigurationProperty>(StringComparer.Ordinal);
        private readonly Dictionary<string, string> _collections = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly HashSet<string> _sections = new HashSet<string>(StringComparer.Ordinal);
        private readonly Dictionary<int, StyleConfigurationAText> _aTexts = new Dictionary<int, StyleConfigurationAText>();
        private readonly Dictionary<string, Dictionary<string, string>> _attributeMaps = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public StyleConfiguration(string path)
        {
            XElement root = XDocument.Load(path).Root;
            foreach (XElement c in root.Elements("Collection"))
            {
                _collections[(string)c.Attribute("Path")] = (string)c.Attribute("Member");
            }
            foreach (XElement p in root.Elements("Property"))
            {
                var property = new StyleConfigurationProperty(p);
                _properties[property.Path] = property;
                for (int dot = property.Path.LastIndexOf('.'); dot > 0; dot = property.Path.LastIndexOf('.', dot - 1))
                {
                    _sections.Add(property.Path.Substring(0, dot));
                }
            }
            foreach (XElement a in root.Elements("AText"))
            {
                var aText = new StyleConfigurationAText(a);
                _aTexts[aText.Id] = aText;
            }
            foreach (XElement map in root.Elements("AttributeMap"))
            {
                _attributeMaps[(string)map.Attribute("Context") ?? string.Empty] = map.Elements("Map")
                    .ToDictionary(m => (string)m.Attribute("Attribute"), m => (string)m.Attribute("Isogen"), StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>All described properties, in file order.</summary>
        public IEnumerable<StyleConfigurationProperty> Properties
        {
            get { return _properties.Values; }
        }

        /// <summary>The property at this path (no indices), or null.</summary>
        public StyleConfigurationProperty GetProperty(string path)
        {
            StyleConfigurationProperty property;
            return _properties.TryGetValue(path, out property) ? property : null;
        }

        /// <summary>True when the path (no indices) is a section or a collection member that holds properties.</summary>
        public bool IsSection(string path)
        {
            return _sections.Contains(path) && !_collections.ContainsKey(path);
        }

        /// <summary>The member element name when the path is a collection container, otherwise null.</summary>
        public string GetCollectionMember(string path)
        {
            string member;
            return _collections.TryGetValue(path, out member) ? member : null;
        }

        /// <summary>The properties directly inside the section at this path.</summary>
        public IEnumerable<StyleConfigurationProperty> GetMemberProperties(string sectionPath)
        {
            string prefix = sectionPath.Length == 0 ? string.Empty : sectionPath + ".";
            return _properties.Values.Where(p => p.Path.StartsWith(prefix, StringComparison.Ordinal) && p.Path.IndexOf('.', prefix.Length) < 0);
        }

        public StyleConfigurationAText GetAText(int id)
        {
            StyleConfigurationAText aText;
            return _aTexts.TryGetValue(id, out aText) ? aText : null;
        }

        /// <summary>The attribute map of a context (empty when the context is not described).</summary>
        public IDictionary<string, string> GetAttributeMap(string context)
        {
            Dictionary<string, string> map;
            return _attributeMaps.TryGetValue(context ?? string.Empty, out map) ? map : new Dictionary<string, string>();
        }
    }
}
