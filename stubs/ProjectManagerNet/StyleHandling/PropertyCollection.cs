// Stand-in for the ProjectManagerNet library (Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling): written from this project's callers.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Xml.Linq;

namespace Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling
{
    /// <summary>
    /// A collection of a style: a container element holding repeated member elements, each an
    /// item section (&lt;DataFiles&gt;&lt;ISOGENFiles&gt;...&lt;/ISOGENFiles&gt;...&lt;/DataFiles&gt;).
    /// </summary>
    public class PropertyCollection : DynamicObject
    {
        private readonly PropertySection _container;
        private readonly string _outerCollectionPath;

        internal PropertyCollection(PropertySection container, string memberName, string outerCollectionPath)
        {
            _container = container;
            _outerCollectionPath = outerCollectionPath;
            MemberName = memberName;
        }

        public Style Style
        {
            get { return _container.Style; }
        }

        /// <summary>The section holding the container element.</summary>
        internal PropertySection Owner
        {
            get { return _container; }
        }

        /// <summary>Element name of the items.</summary>
        public string MemberName { get; private set; }

        /// <summary>Path of the container with indices, e.g. "Supplementary.DataFiles".</summary>
        public string ContainerPath
        {
            get { return _container.SectionPath; }
        }

        /// <summary>Path of the container without indices.</summary>
        public string ConfigPath
        {
            get { return _container.ConfigPath; }
        }

        public XElement Element
        {
            get { return _container.GetElement(true); }
        }

        public int Count
        {
            get { return Items.Count(); }
        }

        public PropertySection this[int index]
        {
            get { return new PropertySection(this, Items.ElementAt(index)); }
        }

        public IEnumerable<PropertySection> Sections
        {
            get { return Items.ToList().Select(e => new PropertySection(this, e)); }
        }

        public IEnumerable<XElement> Items
        {
            get
            {
                XElement element = _container.GetElement(false);
                return element == null ? Enumerable.Empty<XElement>() : element.Elements(MemberName);
            }
        }

        public int IndexOf(XElement item)
        {
            return Items.ToList().IndexOf(item);
        }

        /// <summary>Appends an empty item (its properties read as their defaults) and returns its index.</summary>
        public int Add()
        {
            Element.Add(new XElement(MemberName));
            RaiseChanged();
            return Count - 1;
        }

        public void RemoveAt(int index)
        {
            Items.ElementAt(index).Remove();
            RaiseChanged();
        }

        public void Remove(PropertySection item)
        {
            XElement element = item.GetElement(false);
            if (element != null && element.Parent == _container.GetElement(false))
            {
                element.Remove();
                RaiseChanged();
            }
        }

        private void RaiseChanged()
        {
            Style.RaiseChanged(new StyleChangedEventArgs(StyleChangeKind.Collection, ContainerPath, _outerCollectionPath ?? ContainerPath, Element, null));
        }
    }
}
