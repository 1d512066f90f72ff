/*
 * Read-only access to the available themes and the one currently applied.
 */
using System.Collections.ObjectModel;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Themes;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services
{
    internal interface IThemeService
    {
        ReadOnlyCollection<ITheme> Themes { get; }
        ITheme CurrentTheme { get; }
    }
}
