using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// The style being edited. Implementations are also dynamic objects whose members are the
    /// style's top sections: ((dynamic)model).Drawing.Controls.Units.
    /// </summary>
    public interface IStyleModel
    {
        /// <summary>Raised after a property or A-text changed; PropertyName is its dotted path.</summary>
        event PropertyChangedEventHandler StylePropertyChanged;

        /// <summary>Raised after items were added to or removed from a collection, or a collection was replaced.</summary>
        event EventHandler StyleCollectionChanged;

        /// <summary>Raised when ShouldWriteStyle changes.</summary>
        event EventHandler StyleStateChanged;

        /// <summary>True when the file was of an older format version and has not been saved since.</summary>
        bool StyleWasMigrated { get; }

        /// <summary>False when the template file (or its folder) cannot be written.</summary>
        bool CanWriteStyle { get; }

        /// <summary>True when there are changes (or a migration) not yet saved.</summary>
        bool ShouldWriteStyle { get; }

        /// <summary>The paths changed since load or the last save (a collection records its container path).</summary>
        ICollection<string> ChangedProperties { get; }

        /// <summary>The file the style is saved to.</summary>
        string TemplatePath { get; }

        string Name { get; }

        Style ProjectManagerStyle { get; }

        string AttributeMapContext { get; }

        /// <summary>The property at a dotted path, or null.</summary>
        StyleProperty GetStyleProperty(string path);

        /// <summary>The section at a dotted path ("" is the whole style), or null.</summary>
        StyleNode GetStyleNode(string path);

        /// <summary>The collection at a dotted path (container or member path), or null.</summary>
        StyleCollectionNode GetStyleCollection(string path);

        /// <summary>The A-text with this ISOGEN id, or null when neither configuration nor style knows it.</summary>
        AText GetAText(int isogenId);

        /// <summary>Writes the style to a file; afterwards there is nothing left to save.</summary>
        void SaveTo(string path);

        /// <summary>Writes the style to TemplatePath; false when the file could not be written.</summary>
        bool Export();
    }
}
