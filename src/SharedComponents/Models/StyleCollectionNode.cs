using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// A collection of a style: a list of item nodes that all have the same member properties.
    /// </summary>
    public class StyleCollectionNode : IEnumerable<StyleNode>
    {
        private readonly StyleModel _model;

        internal StyleCollectionNode(StyleModel model, PropertyCollection collection)
        {
            _model = model;
            Collection = collection;
        }

        /// <summary>The ProjectManagerNet collection this node reads and writes.</summary>
        public PropertyCollection Collection { get; private set; }

        /// <summary>The dotted path of the collection's container, e.g. "Supplementary.DataFiles".</summary>
        public string CollectionPath
        {
            get { return Collection.ContainerPath; }
        }

        public int Count
        {
            get { return Collection.Count; }
        }

        public StyleNode this[int index]
        {
            get { return _model.NodeFor(Collection[index]); }
        }

        /// <summary>Appends a new item whose properties hold their defaults; returns its index.</summary>
        public int Add()
        {
            return Collection.Add();
        }

        public void Remove(StyleNode node)
        {
            Collection.Remove(node.Section);
        }

        /// <summary>The descriptor of a member property of the items, or null.</summary>
        public StylePropertyDescriptor GetMemberPropertyDescriptor(string name)
        {
            var configuration = Collection.Style.Configuration.GetProperty(Collection.ConfigPath + "." + Collection.MemberName + "." + name);
            return configuration == null ? null : _model.GetDescriptor(configuration, name);
        }

        public IEnumerator<StyleNode> GetEnumerator()
        {
            return Collection.Sections.Select(s => _model.NodeFor(s)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return CollectionPath;
        }
    }
}
