/*
 * A named theme described by the resource URIs it supplies.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Themes
{
    internal interface ITheme
    {
        string Name { get; }
        ReadOnlyCollection<Uri> ResourceUris { get; }
    }
}
