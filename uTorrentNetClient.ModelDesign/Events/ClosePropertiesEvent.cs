/*
 * Composite event type with a bool payload, obtained and subscribed through the event aggregator.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace uTorrentNetClient.ModelDesign.Events
{
    public class ClosePropertiesEvent : CompositePresentationEvent<bool>
    {
    }
}
