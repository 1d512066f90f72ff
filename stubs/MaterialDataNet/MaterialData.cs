// Stand-in for the MaterialDataNet library (the material manager's component groups): written from
// this project's callers (src/EditProviders/ReportAttributesGep.cs).
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Pelrenor.PersonalISOGEN.MaterialDataNet
{
    /// <summary>
    /// The material configuration: the component groups read from Config/MaterialManager.xml, the
    /// file shipped beside the ProjectManagerNet assembly in the application folder.
    /// </summary>
    public class MaterialData
    {
        private const string MaterialFile = "MaterialManager.xml";

        /// <summary>
        /// Loads the material configuration from Config/MaterialManager.xml beside this assembly (its
        /// original location, also when it runs from a shadow copy).
        /// </summary>
        public MaterialData()
            : this(Path.Combine(Path.GetDirectoryName(new Uri(typeof(MaterialData).Assembly.CodeBase).LocalPath), "Config", MaterialFile))
        {
        }

        /// <summary>
        /// Loads the material configuration from the given file: every
        /// //COMPONENT-GROUPS/COMPONENT-GROUP (Name, Class) with its COMPONENT-TYPE children (Name, Flag).
        /// </summary>
        public MaterialData(string path)
        {
            ComponentGroups = new ComponentGroups();
            XDocument document = XDocument.Load(path);
            foreach (XElement groupElement in document.Descendants("COMPONENT-GROUPS").Elements("COMPONENT-GROUP"))
            {
                ComponentGroups.Add(new ComponentGroup(groupElement));
            }
        }

        public ComponentGroups ComponentGroups { get; private set; }
    }

    /// <summary>
    /// Component groups, looked up by name.
    /// </summary>
    public class ComponentGroups : KeyedCollection<string, ComponentGroup>
    {
        protected override string GetKeyForItem(ComponentGroup item)
        {
            return item.Name;
        }
    }

    public class ComponentGroup
    {
        /// <summary>
        /// The kind of components a group holds.
        /// </summary>
        public enum ComponentTypeClasses
        {
            Pipe,
            Fitting,
            Flange,
            Valve,
            Support,
            Symbol,
            EndPreparation,
            FittingWasher
        }

        internal ComponentGroup(XElement element)
        {
            Name = (string)element.Attribute("Name");
            ComponentTypeClass = (ComponentTypeClasses)Enum.Parse(typeof(ComponentTypeClasses), (string)element.Attribute("Class"), true);
            ComponentTypes = new ReadOnlyCollection<ComponentType>(element.Elements("COMPONENT-TYPE").Select(x => new ComponentType(x)).ToList());
        }

        public string Name { get; private set; }

        public ComponentTypeClasses ComponentTypeClass { get; private set; }

        public ReadOnlyCollection<ComponentType> ComponentTypes { get; private set; }
    }

    /// <summary>
    /// Flag bits of a component type.
    /// </summary>
    [Flags]
    public enum ComponentTypeFlags
    {
        None = 0,
        /// <summary>The type's attributes are offered in reports.</summary>
        Reported = 0x2
    }

    public class ComponentType
    {
        internal ComponentType(XElement element)
        {
            Name = (string)element.Attribute("Name");
            // Flag is stored as a number, so bits other than the named ones are kept.
            Flag = (ComponentTypeFlags)((int?)element.Attribute("Flag") ?? 0);
        }

        public string Name { get; private set; }

        public ComponentTypeFlags Flag { get; private set; }
    }
}
