// Stand-in for the ProjectManagerNet library (Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling): written from this project's callers.
using System;
using System.Xml.Linq;

namespace Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling
{
    public enum StyleChangeKind
    {
        Property,
        Collection,
        AlternativeText
    }

    /// <summary>
    /// Describes one change of a style's content.
    /// </summary>
    public class StyleChangedEventArgs : EventArgs
    {
        public StyleChangedEventArgs(StyleChangeKind kind, string path, string trackedPath, XElement element, string name)
        {
            Kind = kind;
            Path = path;
            TrackedPath = trackedPath;
            Element = element;
            Name = name;
        }

        public StyleChangeKind Kind { get; private set; }
        /// <summary>The changed property (with collection indices), collection container or A-text ("AlternativeTexts.12").</summary>
        public string Path { get; private set; }
        /// <summary>The path a change list records: the property itself, or its outermost collection.</summary>
        public string TrackedPath { get; private set; }
        /// <summary>The element holding the changed property, or the collection container.</summary>
        public XElement Element { get; private set; }
        /// <summary>The property name for a property change, the A-text id for an A-text change.</summary>
        public string Name { get; private set; }
    }
}
