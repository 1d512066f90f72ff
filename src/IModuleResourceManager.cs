/*
 * Contract for initializing module resources, registering themes and selecting the active theme by
 * name.
 */
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Themes;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel
{
    internal interface IModuleResourceManager
    {
        void Initialize();
        void RegisterTheme(ITheme theme);
        void SetCurrentTheme(string name);
    }
}
