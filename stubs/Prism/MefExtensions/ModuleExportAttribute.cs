// Stand-in for Prism 5 (Microsoft.Practices.Prism.MefExtensions.Modularity.ModuleExportAttribute): written from this project's callers.
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    /// <summary>
    /// Exports the class to MEF as an <see cref="IModule"/>, with its name and type as metadata.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
            if (moduleType == null)
            {
                throw new ArgumentNullException("moduleType");
            }

            ModuleType = moduleType;
            ModuleName = moduleType.Name;
        }

        public string ModuleName { get; private set; }

        public Type ModuleType { get; private set; }
    }
}
