// Stand-in for the AliasPOD COM library (the reader of POD drawing files): written from this project's
// callers (src/ViewModels/PreviewViewModelBase.cs). It reads a plain XML POD file:
//   <POD><SHEET><COMPONENT Type="ELBOW"><MATERIAL Group="Fittings" /></COMPONENT>...</SHEET>...</POD>
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace AliasPOD
{
    /// <summary>
    /// A POD drawing: its sheets in file order.
    /// </summary>
    public class PodDocument
    {
        private PodDocument(IList<Sheet> sheets)
        {
            Sheets = new ReadOnlyCollection<Sheet>(sheets);
        }

        public ReadOnlyCollection<Sheet> Sheets { get; private set; }

        public static PodDocument Load(string path)
        {
            XDocument document = XDocument.Load(path);
            return new PodDocument(document.Root.Elements("SHEET").Select(x => new Sheet(x)).ToList());
        }
    }

    public class Sheet
    {
        internal Sheet(XElement element)
        {
            Components = new ReadOnlyCollection<Component>(element.Elements("COMPONENT").Select(x => new Component(x)).ToList());
        }

        public ReadOnlyCollection<Component> Components { get; private set; }
    }

    /// <summary>
    /// A drawn component and the material it is made of.
    /// </summary>
    public class Component
    {
        internal Component(XElement element)
        {
            Type = (string)element.Attribute("Type");
            Material = new Material((string)element.Element("MATERIAL")?.Attribute("Group"));
        }

        public string Type { get; private set; }

        public Material Material { get; private set; }
    }

    public class Material
    {
        internal Material(string group)
        {
            Group = group;
        }

        /// <summary>
        /// The material group, e.g. "Welds"; null when the file gives none.
        /// </summary>
        public string Group { get; private set; }
    }
}
