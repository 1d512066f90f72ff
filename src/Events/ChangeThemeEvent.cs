/*
 * Prism pub-sub event whose payload is a single string.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using System.Diagnostics.CodeAnalysis;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events
{
    [ExcludeFromCodeCoverage]
    class ChangeThemeEvent : PubSubEvent<string> { }
}
