/*
 * Exposes one PropertySection as a dynamic object. For each name, the section's GetKind decides
 * whether it is a property, a section or a collection, and that decides what the indexer, the Get
 * methods and dynamic access return. Property wrappers are created on first request and cached by
 * name, so bindings and notifications reach the same StyleProperty. Sub-sections and collections
 * come from the model's caches instead. When the style reports a change, the model calls
 * RaisePropertyChanged here, which notifies the matching cached property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// A section of a style, or an item of a collection. Its properties are reached by name
    /// (node["Start"]) or dynamically (node.Start); dynamic access also reaches sub-sections
    /// (as StyleNode) and collections (as StyleCollectionNode).
    /// </summary>
    public class StyleNode : DynamicObject
    {
        private readonly StyleModel _model;
        /// <summary>
        /// Holds only names that resolved to properties; other names are never stored.
        /// </summary>
        private readonly Dictionary<string, StyleProperty> _properties = new Dictionary<string, StyleProperty>();

        internal StyleNode(StyleModel model, PropertySection section)
        {
            _model = model;
            Section = section;
        }

        /// <summary>The ProjectManagerNet section this node reads and writes.</summary>
        public PropertySection Section { get; private set; }

        public IStyleModel Model
        {
            get { return _model; }
        }

        /// <summary>The dotted path of this node (with indices inside collections).</summary>
        public string NodePath
        {
            get { return Section.SectionPath; }
        }

        /// <summary>The typed value of a property; null when the node has no such property.</summary>
        public object this[string memberName]
        {
            get
            {
                StyleProperty property = GetProperty(memberName);
                return property == null ? null : property.Value;
            }
            set
            {
                StyleProperty property = GetProperty(memberName);
                if (property != null)
                    property.Value = value;
                else
                    Section.SetValue(memberName, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>The property of this name, or null.</summary>
        public StyleProperty GetProperty(string name)
        {
            StyleProperty property;
            if (_properties.TryGetValue(name, out property))
                return property;
            // A name that is not a property returns null and is not cached, so it is checked again
            // on every call.
            StylePropertyDescriptor descriptor = GetPropertyDescriptor(name);
            if (descriptor == null)
                return null;
            property = new StyleProperty(this, name, descriptor);
            _properties.Add(name, property);
            return property;
        }

        /// <summary>The descriptor of a property of this node, or null when there is no such property.</summary>
        public StylePropertyDescriptor GetPropertyDescriptor(string name)
        {
            return Section.GetKind(name) == PropertySection.MemberKind.Property
                ? _model.GetDescriptor(Section.GetPropertyConfiguration(name), name)
                : null;
        }

        /// <summary>The properties of this node as component-model descriptors (Name, DisplayName, type).</summary>
        public PropertyDescriptorCollection GetProperties()
        {
            // Builds one component-model descriptor per property name. Its values go through the
            // StyleNode indexer.
            return new PropertyDescriptorCollection(Section.GetPropertyNames()
                .Select(n => (PropertyDescriptor)new NodePropertyDescriptor(GetProperty(n))).ToArray());
        }

        /// <summary>The property's value as text with its $(NAME) macros replaced.</summary>
        public string GetExpandedPropertyValue(string name)
        {
            StyleProperty property = GetProperty(name);
            return property == null ? null : property.ExpandedValue;
        }

        /// <summary>The sub-section of this name, or null.</summary>
        public StyleNode GetSection(string name)
        {
            // The model's cache returns the same node each time a sub-section is opened.
            return Section.GetKind(name) == PropertySection.MemberKind.Section ? _model.NodeFor(Section.OpenSection(name)) : null;
        }

        /// <summary>The collection of this name, or null.</summary>
        public StyleCollectionNode GetCollection(string name)
        {
            return Section.GetKind(name) == PropertySection.MemberKind.Collection ? _model.CollectionFor(Section.OpenCollection(name)) : null;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            // Lists only properties, although TryGetMember also resolves sections and collections.
            return Section.GetPropertyNames();
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            switch (Section.GetKind(binder.Name))
            {
                case PropertySection.MemberKind.Section:
                    result = GetSection(binder.Name);
                    return true;
                case PropertySection.MemberKind.Collection:
                    result = GetCollection(binder.Name);
                    return true;
                case PropertySection.MemberKind.Property:
                    // Returns the typed value through the indexer, not the StyleProperty wrapper.
                    result = this[binder.Name];
                    return true;
            }
            // Returning false makes the dynamic access fail at the caller.
            result = null;
            return false;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Only properties can be assigned dynamically; assigning to a section or collection
            // name fails.
            if (Section.GetKind(binder.Name) != PropertySection.MemberKind.Property)
                return false;
            this[binder.Name] = value;
            return true;
        }

        internal void RaisePropertyChanged(string name)
        {
            StyleProperty property;
            // A null name, or a property never requested, has no wrapper and so nothing to notify.
            if (name != null && _properties.TryGetValue(name, out property))
                property.RaiseValueChanged();
        }

        public override string ToString()
        {
            return NodePath;
        }

        private sealed class NodePropertyDescriptor : PropertyDescriptor
        {
            private readonly StyleProperty _property;

            public NodePropertyDescriptor(StyleProperty property)
                : base(property.Name, null)
            {
                _property = property;
            }

            public override string DisplayName
            {
                get { return _property.Descriptor.DisplayName; }
            }

            public override Type ComponentType
            {
                get { return typeof(StyleNode); }
            }

            public override bool IsReadOnly
            {
                get { return _property.Descriptor.ReadOnly; }
            }

            public override Type PropertyType
            {
                // Uses the runtime type of the default. Parse never returns null, so this is
                // string, bool, int or double.
                get { return _property.Descriptor.DefaultValue.GetType(); }
            }

            public override bool CanResetValue(object component)
            {
                return true;
            }

            public override object GetValue(object component)
            {
                // Reads through the component's own indexer, so the descriptor works for any
                // StyleNode that has a property of this name.
                return ((StyleNode)component)[Name];
            }

            public override void SetValue(object component, object value)
            {
                ((StyleNode)component)[Name] = value;
            }

            public override void ResetValue(object component)
            {
                // Resetting writes the configured default, or the parsed default of a missing
                // entry.
                SetValue(component, _property.Descriptor.DefaultValue);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
