/*
 * Declares a Prism pub-sub event carrying an untyped object payload, which may be null.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using System.Diagnostics.CodeAnalysis;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events
{
    [ExcludeFromCodeCoverage]
    class RefreshPreviewEvent : PubSubEvent<object>
    {
    }
}
