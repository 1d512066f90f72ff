/*
 * Declares a Prism pub-sub event; each Publish call hands its IDisplayGroup payload to every
 * active subscriber.
 */
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Diagnostics.CodeAnalysis;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events
{
    [ExcludeFromCodeCoverage]
    class DisplayOptionsEvent : PubSubEvent<IDisplayGroup>
    {
    }
}
