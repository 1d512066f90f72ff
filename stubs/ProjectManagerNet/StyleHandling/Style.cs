// Stand-in for the ProjectManagerNet library (Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling): written from this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;

namespace Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling
{
    /// <summary>
    /// A style file: &lt;Style Name=".." Version=".."&gt; holding nested section elements, property
    /// elements (text), collections (a container of repeated member elements) and
    /// &lt;AlternativeTexts&gt;&lt;AText Id="n"&gt;text&lt;/AText&gt;&lt;/AlternativeTexts&gt;.
    /// </summary>
    public class Style
    {
        /// <summary>The style format version this library writes; older files are migrated on load.</summary>
        public const int CurrentVersion = 2;
        public const string AlternativeTextsSection = "AlternativeTexts";
        private const string DefaultAttributeMapContext = "Default";

        private readonly XDocument _document;

        public Style(string path)
            : this(new ConfigConnection(), path, DefaultAttributeMapContext)
        {
        }

        public Style(ConfigConnection configConnection, string path, string attributeMapContext)
        {
            ConfigConnection = configConnection;
            AttributeMapContext = attributeMapContext;
            FilePath = Path.GetFullPath(path);
            _document = XDocument.Load(path);
            if (!string.Equals(_document.Root.Name.LocalName, "Style", StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException(path + " is not a style: its root is " + _document.Root.Name.LocalName);
            if (((int?)_document.Root.Attribute("Version") ?? 1) < CurrentVersion)
            {
                WasMigrated = true;
                _document.Root.SetAttributeValue("Version", CurrentVersion);
            }
        }

        /// <summary>A copy of a style, with its own XML.</summary>
        public Style(Style source)
        {
            ConfigConnection = source.ConfigConnection;
            AttributeMapContext = source.AttributeMapContext;
            FilePath = source.FilePath;
            WasMigrated = source.WasMigrated;
            _document = new XDocument(source._document);
        }

        /// <summary>Raised after every change of a property, collection or A-text.</summary>
        public event EventHandler<StyleChangedEventArgs> Changed;

        public ConfigConnection ConfigConnection { get; private set; }
        public string AttributeMapContext { get; private set; }
        /// <summary>The file the style was loaded from.</summary>
        public string FilePath { get; private set; }
        /// <summary>True when the file was of an older format version.</summary>
        public bool WasMigrated { get; private set; }

        public StyleConfiguration Configuration
        {
            get { return ConfigConnection.Configuration; }
        }

        public AttributeMap AttributeMap
        {
            get { return new AttributeMap(Configuration.GetAttributeMap(AttributeMapContext)); }
        }

        /// <summary>The Name attribute of the style, or the file name without extension.</summary>
        public string Name
        {
            get { return (string)_document.Root.Attribute("Name") ?? Path.GetFileNameWithoutExtension(FilePath); }
        }

        /// <summary>The whole style as a section.</summary>
        public PropertySection Root
        {
            get { return new PropertySection(this, _document.Root); }
        }

        public void SaveXml(string path)
        {
            _document.Save(path);
        }

        /// <summary>The section at a dotted path, e.g. "Supplementary.DetailSketches".</summary>
        public PropertySection OpenPropertySection(string path)
        {
            PropertySection section = Root;
            foreach (string name in path.Split('.'))
            {
                if (section.GetKind(name) != PropertySection.MemberKind.Section)
                    throw new ArgumentException("No section " + path);
                section = section.OpenSection(name);
            }
            return section;
        }

        /// <summary>
        /// The collection at a dotted path: its container ("Supplementary.DataFiles") or its
        /// member path ("Supplementary.DataFiles.ISOGENFiles").
        /// </summary>
        public PropertyCollection OpenPropertyCollection(string path)
        {
            PropertyCollection collection = FindCollection(path);
            int dot = path.LastIndexOf('.');
            if (collection == null && dot > 0)
            {
                collection = FindCollection(path.Substring(0, dot));
                if (collection != null && collection.MemberName != path.Substring(dot + 1))
                    collection = null;
            }
            if (collection == null)
                throw new ArgumentException("No collection " + path);
            return collection;
        }

        private PropertyCollection FindCollection(string containerPath)
        {
            int dot = containerPath.LastIndexOf('.');
            PropertySection owner = Root;
            if (dot > 0)
            {
                try
                {
                    owner = OpenPropertySection(containerPath.Substring(0, dot));
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
            string name = containerPath.Substring(dot + 1);
            return owner.GetKind(name) == PropertySection.MemberKind.Collection ? owner.OpenCollection(name) : null;
        }

        /// <summary>
        /// Replaces $(NAME) macros: StyleFolder and StyleName come from the style, any other name
        /// from the environment variables. Unknown macros are left as they are.
        /// </summary>
        public string ReplaceMacrosWithStrings(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text ?? string.Empty;
            return Regex.Replace(text, @"\$\((\w+)\)", m =>
            {
                string name = m.Groups[1].Value;
                if (string.Equals(name, "StyleFolder", StringComparison.OrdinalIgnoreCase))
                    return Path.GetDirectoryName(FilePath);
                if (string.Equals(name, "StyleName", StringComparison.OrdinalIgnoreCase))
                    return Name;
                return Environment.GetEnvironmentVariable(name) ?? m.Value;
            });
        }

        #region Alternative texts

        /// <summary>The custom text of an A-text, or null when the style has none (the default applies).</summary>
        public string GetAlternativeText(int id)
        {
            XElement element = FindAText(id);
            return element == null ? null : element.Value;
        }

        public void SetAlternativeText(int id, string text)
        {
            XElement element = FindAText(id);
            if (element != null && element.Value == text)
                return;
            if (element == null)
            {
                XElement section = _document.Root.Element(AlternativeTextsSection);
                if (section == null)
                    _document.Root.Add(section = new XElement(AlternativeTextsSection));
                section.Add(new XElement("AText", new XAttribute("Id", id), text ?? string.Empty));
            }
            else
            {
                element.Value = text ?? string.Empty;
            }
            RaiseATextChanged(id);
        }

        /// <summary>Removes the custom text, so the default text applies again.</summary>
        public void RemoveAlternativeText(int id)
        {
            XElement element = FindAText(id);
            if (element != null)
            {
                element.Remove();
                RaiseATextChanged(id);
            }
        }

        private XElement FindAText(int id)
        {
            XElement section = _document.Root.Element(AlternativeTextsSection);
            return section == null ? null : section.Elements("AText").FirstOrDefault(e => (int?)e.Attribute("Id") == id);
        }

        private void RaiseATextChanged(int id)
        {
            string path = AlternativeTextsSection + "." + id.ToString(CultureInfo.InvariantCulture);
            RaiseChanged(new StyleChangedEventArgs(StyleChangeKind.AlternativeText, path, path, null, id.ToString(CultureInfo.InvariantCulture)));
        }

        #endregion

        #region Fragments

        /// <summary>
        /// Writes a &lt;StyleFragment&gt; holding the given properties, sections, collections and
        /// A-texts ("AlternativeTexts.12") with their current values. Fails, writing nothing, when
        /// a path is unknown.
        /// </summary>
        public bool ExportStyleFragment(string path, IList<string> propertyPaths)
        {
            var fragment = new XElement("StyleFragment", new XAttribute("Version", CurrentVersion));
            foreach (string propertyPath in propertyPaths)
            {
                XElement content = GetFragmentContent(propertyPath);
                if (content == null)
                    return false;
                string[] names = propertyPath.Split('.');
                XElement parent = fragment;
                for (int i = 0; i < names.Length - 1; i++)
                {
                    XElement child = parent.Element(names[i]);
                    if (child == null)
                        parent.Add(child = new XElement(names[i]));
                    parent = child;
                }
                XElement existing = parent.Elements(content.Name).FirstOrDefault(e => content.Name != "AText" || (string)e.Attribute("Id") == (string)content.Attribute("Id"));
                if (existing != null)
                    existing.Remove();
                parent.Add(content);
            }
            try
            {
                new XDocument(fragment).Save(path);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>The element to export for a path, or null when the path is unknown.</summary>
        private XElement GetFragmentContent(string path)
        {
            int dot = path.LastIndexOf('.');
            string name = path.Substring(dot + 1);
            int id;
            if (dot > 0 && path.Substring(0, dot) == AlternativeTextsSection && int.TryParse(name, out id))
            {
                if (Configuration.GetAText(id) == null && FindAText(id) == null)
                    return null;
                string text = GetAlternativeText(id);
                return text == null
                    ? new XElement("AText", new XAttribute("Id", id), new XAttribute("Default", true))
                    : new XElement("AText", new XAttribute("Id", id), text);
            }
            PropertySection owner;
            try
            {
                owner = dot < 0 ? Root : OpenPropertySection(path.Substring(0, dot));
            }
            catch (ArgumentException)
            {
                return null;
            }
            PropertySection.MemberKind kind = owner.GetKind(name);
            if (kind == PropertySection.MemberKind.Property)
                return new XElement(name, owner.GetValue(name));
            if (kind == PropertySection.MemberKind.None)
                return null;
            XElement element = owner.OpenSection(name).GetElement(false);
            return element == null ? new XElement(name) : new XElement(element);
        }

        /// <summary>
        /// Applies a &lt;StyleFragment&gt; and writes what it did, or why it failed, to the log.
        /// Nothing is applied when any entry names an unknown property or holds an invalid value.
        /// </summary>
        public bool ImportStyleFragment(string fragmentPath, string logPath)
        {
            var log = new List<string> { "Importing " + fragmentPath + " into style " + Name };
            var actions = new List<Action>();
            var errors = new List<string>();
            XElement root = null;
            try
            {
                root = XDocument.Load(fragmentPath).Root;
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is UnauthorizedAccessException || ex is System.Xml.XmlException))
                    throw;
                errors.Add("Unable to read the fragment: " + ex.Message);
            }
            if (root != null && !string.Equals(root.Name.LocalName, "StyleFragment", StringComparison.OrdinalIgnoreCase))
                errors.Add("Not a style fragment: the root is " + root.Name.LocalName);
            else if (root != null)
                CollectImport(root, Root, actions, errors, log);
            bool succeeded = errors.Count == 0;
            if (succeeded)
                actions.ForEach(a => a());
            else
                log = log.Take(1).Concat(errors).ToList();
            log.Add(succeeded ? "Import succeeded." : "Import failed; the style was not changed.");
            File.WriteAllLines(logPath, log);
            return succeeded;
        }

        private void CollectImport(XElement source, PropertySection target, List<Action> actions, List<string> errors, List<string> log)
        {
            foreach (XElement element in source.Elements())
            {
                string name = element.Name.LocalName;
                string path = PropertySection.Combine(target.ConfigPath, name);
                if (target.ConfigPath.Length == 0 && name == AlternativeTextsSection)
                {
                    CollectATextImport(element, actions, errors, log);
                    continue;
                }
                switch (target.GetKind(name))
                {
                    case PropertySection.MemberKind.Property:
                        string value = element.Value;
                        StyleConfigurationProperty property = target.GetPropertyConfiguration(name);
                        string problem = property == null ? null : property.Validate(value);
                        if (problem != null)
                        {
                            errors.Add("Invalid value '" + value + "' for " + path + ": " + problem);
                            break;
                        }
                        actions.Add(() => target.SetValue(name, value));
                        log.Add("Set " + path + " = " + value);
                        break;
                    case PropertySection.MemberKind.Section:
                        CollectImport(element, target.OpenSection(name), actions, errors, log);
                        break;
                    case PropertySection.MemberKind.Collection:
                        actions.Add(() =>
                        {
                            // The container element stays, so models keyed on it see the new items;
                            // like a property, an equal collection is no change.
                            PropertySection container = target.OpenSection(name);
                            if (XNode.DeepEquals(container.GetElement(true), element))
                                return;
                            container.GetElement(true).ReplaceAll(element.Attributes(), element.Nodes());
                            RaiseChanged(new StyleChangedEventArgs(StyleChangeKind.Collection, container.SectionPath, container.SectionPath, container.GetElement(false), null));
                        });
                        log.Add("Replaced the collection " + path);
                        break;
                    default:
                        errors.Add("Unknown property " + path);
                        break;
                }
            }
        }

        private void CollectATextImport(XElement section, List<Action> actions, List<string> errors, List<string> log)
        {
            foreach (XElement aText in section.Elements("AText"))
            {
                int id;
                if (!int.TryParse((string)aText.Attribute("Id"), out id) || Configuration.GetAText(id) == null)
                {
                    errors.Add("Unknown alternative text " + (string)aText.Attribute("Id"));
                    continue;
                }
                if ((bool?)aText.Attribute("Default") == true)
                {
                    actions.Add(() => RemoveAlternativeText(id));
                    log.Add("Reset alternative text " + id + " to its default");
                }
                else
                {
                    string text = aText.Value;
                    actions.Add(() => SetAlternativeText(id, text));
                    log.Add("Set alternative text " + id + " = " + text);
                }
            }
        }

        #endregion

        internal void RaiseChanged(StyleChangedEventArgs e)
        {
            EventHandler<StyleChangedEventArgs> handler = Changed;
            if (handler != null)
                handler(this, e);
        }
    }
}
