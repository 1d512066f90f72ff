/*
 * Wraps one ProjectManagerNet Style and hands out exactly one wrapper per style element. Nodes and
 * collections are cached by XElement, A-texts by ISOGEN id and descriptors by configuration entry,
 * so every view shares the same instances and their events. The Style's Changed event is the
 * single entry point for edits. It records the tracked path, notifies the cached wrapper, raises
 * StylePropertyChanged or StyleCollectionChanged, and raises StyleStateChanged when the model
 * first becomes dirty. Saving clears that dirty state. Dynamic member access is forwarded to the
 * root node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Xml.Linq;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// The style model over a ProjectManagerNet Style: nodes, properties and A-texts with one
    /// instance each, change events and tracking, and save.
    /// </summary>
    public class StyleModel : DynamicObject, IStyleModel
    {
        private readonly Style _style;
        /// <summary>
        /// Holds each tracked path changed since the last save, listed once, in the order of its
        /// first change.
        /// </summary>
        private readonly List<string> _changed = new List<string>();
        /// <summary>
        /// XElement compares by reference, so one element reached by different paths always maps to
        /// the same node.
        /// </summary>
        private readonly Dictionary<XElement, StyleNode> _nodes = new Dictionary<XElement, StyleNode>();
        private readonly Dictionary<XElement, StyleCollectionNode> _collections = new Dictionary<XElement, StyleCollectionNode>();
        private readonly Dictionary<int, AText> _aTexts = new Dictionary<int, AText>();
        private readonly Dictionary<StyleConfigurationProperty, StylePropertyDescriptor> _descriptors = new Dictionary<StyleConfigurationProperty, StylePropertyDescriptor>();
        private readonly StyleNode _root;
        /// <summary>
        /// Stays true from loading a migrated style until the next save, and counts as a pending
        /// write.
        /// </summary>
        private bool _migrated;

        public StyleModel(Style style, string templatePath)
        {
            _style = style;
            TemplatePath = templatePath;
            _migrated = style.WasMigrated;
            // The root node comes through the cache, so GetStyleNode with an empty path and
            // dynamic access return this same instance.
            _root = NodeFor(style.Root);
            // From here on, every edit of the Style reaches OnStyleChanged.
            _style.Changed += OnStyleChanged;
        }

        public event PropertyChangedEventHandler StylePropertyChanged;
        public event EventHandler StyleCollectionChanged;
        public event EventHandler StyleStateChanged;

        public bool StyleWasMigrated
        {
            get { return _migrated; }
        }

        public bool CanWriteStyle
        {
            get
            {
                if (string.IsNullOrEmpty(TemplatePath))
                    return false;
                // An existing file is writable unless it has the read-only attribute. A file that
                // does not exist yet is writable when its directory exists.
                if (File.Exists(TemplatePath))
                    return (File.GetAttributes(TemplatePath) & FileAttributes.ReadOnly) == 0;
                return Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(TemplatePath)));
            }
        }

        public bool ShouldWriteStyle
        {
            get { return _changed.Count > 0 || _migrated; }
        }

        public ICollection<string> ChangedProperties
        {
            // Returns a snapshot: changes made after the call do not show in the returned
            // collection.
            get { return new ReadOnlyCollection<string>(_changed.ToArray()); }
        }

        public string TemplatePath { get; private set; }

        public string Name
        {
            get { return _style.Name; }
        }

        public Style ProjectManagerStyle
        {
            get { return _style; }
        }

        public string AttributeMapContext
        {
            get { return _style.AttributeMapContext; }
        }

        public StyleProperty GetStyleProperty(string path)
        {
            // The last dot separates the node path from the property name. "A.B.Size" reads
            // property "Size" of node "A.B", and a path with no dot reads a property of the root.
            int dot = path.LastIndexOf('.');
            StyleNode node = dot < 0 ? _root : GetStyleNode(path.Substring(0, dot));
            return node == null ? null : node.GetProperty(path.Substring(dot + 1));
        }

        public StyleNode GetStyleNode(string path)
        {
            StyleNode node = _root;
            if (string.IsNullOrEmpty(path))
                return node;
            // Every segment must name a section. A property or collection anywhere in the path
            // gives null.
            foreach (string name in path.Split('.'))
            {
                node = node.GetSection(name);
                if (node == null)
                    return null;
            }
            return node;
        }

        public StyleCollectionNode GetStyleCollection(string path)
        {
            try
            {
                // An ArgumentException from OpenPropertyCollection is reported as null; other
                // exceptions pass through.
                return CollectionFor(_style.OpenPropertyCollection(path));
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public AText GetAText(int isogenId)
        {
            AText aText;
            if (_aTexts.TryGetValue(isogenId, out aText))
                return aText;
            StyleConfigurationAText configuration = _style.Configuration.GetAText(isogenId);
            // An A-text exists when the configuration knows the id or the style holds alternative
            // text for it. Otherwise the result is null and nothing is cached, so a later call
            // checks again.
            if (configuration == null && _style.GetAlternativeText(isogenId) == null)
                return null;
            aText = new AText(_style, isogenId, configuration);
            _aTexts.Add(isogenId, aText);
            return aText;
        }

        public void SaveTo(string path)
        {
            // The file is saved first. If SaveXml throws, the change list and migration flag stay
            // as they were.
            _style.SaveXml(path);
            // The state event is raised only when something was pending, so saving a clean model
            // raises nothing.
            bool wasDirty = ShouldWriteStyle;
            _changed.Clear();
            _migrated = false;
            if (wasDirty)
                RaiseStateChanged();
        }

        public bool Export()
        {
            try
            {
                // Only IO and access errors turn into false; any other exception reaches the
                // caller.
                SaveTo(TemplatePath);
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

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return _root.GetDynamicMemberNames();
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return _root.TryGetMember(binder, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            return _root.TrySetMember(binder, value);
        }

        internal StyleNode NodeFor(PropertySection section)
        {
            // The element returned by GetElement(true) is the cache key that OnStyleChanged later
            // looks up through e.Element.
            XElement element = section.GetElement(true);
            StyleNode node;
            if (!_nodes.TryGetValue(element, out node))
            {
                node = new StyleNode(this, section);
                _nodes.Add(element, node);
            }
            return node;
        }

        internal StyleCollectionNode CollectionFor(PropertyCollection collection)
        {
            XElement element = collection.Element;
            StyleCollectionNode node;
            if (!_collections.TryGetValue(element, out node))
            {
                node = new StyleCollectionNode(this, collection);
                _collections.Add(element, node);
            }
            return node;
        }

        internal StylePropertyDescriptor GetDescriptor(StyleConfigurationProperty configuration, string name)
        {
            // A property without configuration has no key to cache under, so each call builds a
            // new string descriptor.
            if (configuration == null)
                return StylePropertyDescriptor.Create(null, name);
            StylePropertyDescriptor descriptor;
            if (!_descriptors.TryGetValue(configuration, out descriptor))
            {
                descriptor = StylePropertyDescriptor.Create(configuration, name);
                _descriptors.Add(configuration, descriptor);
            }
            return descriptor;
        }

        private void OnStyleChanged(object sender, StyleChangedEventArgs e)
        {
            // The dirty state is read before recording the change, so StyleStateChanged fires only
            // on the step from clean to dirty.
            bool wasDirty = ShouldWriteStyle;
            if (!_changed.Contains(e.TrackedPath))
                _changed.Add(e.TrackedPath);

            switch (e.Kind)
            {
                case StyleChangeKind.Property:
                    StyleNode node;
                    // Only nodes already created are notified. The model-level event is raised
                    // with the full path in any case.
                    if (_nodes.TryGetValue(e.Element, out node))
                        node.RaisePropertyChanged(e.Name);
                    RaisePropertyChanged(e.Path);
                    break;
                case StyleChangeKind.AlternativeText:
                    AText aText;
                    // For alternative text, e.Name carries the ISOGEN id as text, so int.Parse
                    // throws if it is not a number.
                    if (_aTexts.TryGetValue(int.Parse(e.Name), out aText))
                        aText.RaiseTextChanged();
                    RaisePropertyChanged(e.Path);
                    break;
                case StyleChangeKind.Collection:
                    StyleCollectionNode collection;
                    EventHandler handler = StyleCollectionChanged;
                    if (handler != null)
                        handler(_collections.TryGetValue(e.Element, out collection) ? (object)collection : this, EventArgs.Empty);
                    break;
            }

            if (!wasDirty)
                RaiseStateChanged();
        }

        private void RaisePropertyChanged(string path)
        {
            PropertyChangedEventHandler handler = StylePropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(path));
        }

        private void RaiseStateChanged()
        {
            EventHandler handler = StyleStateChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
