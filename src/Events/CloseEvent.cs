/*
 * Prism pub-sub event carrying an untyped object payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using System.Diagnostics.CodeAnalysis;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events
{
    [ExcludeFromCodeCoverage]
    class CloseEvent : PubSubEvent<object> { }
}
