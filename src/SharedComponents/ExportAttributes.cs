using System;
using System.ComponentModel.Composition;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents
{
    /// <summary>
    /// Exports an <see cref="IOptionEditProvider"/> for the options with the given ids.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class OptionEditProviderExportAttribute : ExportAttribute
    {
        public OptionEditProviderExportAttribute(params string[] propertyNames)
            : base(typeof(IOptionEditProvider))
        {
            PropertyNames = propertyNames ?? new string[0];
        }

        public string[] PropertyNames { get; private set; }
    }

    /// <summary>
    /// Exports an <see cref="IGenericOptionEditProvider"/>; lower priorities are asked first.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class GenericOptionEditProviderExportAttribute : ExportAttribute
    {
        public GenericOptionEditProviderExportAttribute(int priority)
            : base(typeof(IGenericOptionEditProvider))
        {
            Priority = priority;
        }

        public int Priority { get; private set; }
    }

    /// <summary>
    /// Exports an <see cref="IGenericOptionGroupEditProvider"/> under the contract
    /// <see cref="IOptionGroupEditProvider"/>; lower priorities are asked first.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class GenericOptionGroupEditProviderExportAttribute : ExportAttribute
    {
        public GenericOptionGroupEditProviderExportAttribute(int priority)
            : base(typeof(IOptionGroupEditProvider))
        {
            Priority = priority;
            SearchableText = new string[0];
        }

        public int Priority { get; private set; }

        /// <summary>Resource keys of extra text that search matches; none by default.</summary>
        public string[] SearchableText { get; set; }
    }
}
