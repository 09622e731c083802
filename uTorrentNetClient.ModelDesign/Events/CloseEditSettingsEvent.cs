/*
 * Prism event with an object payload; its type alone identifies it.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace uTorrentNetClient.ModelDesign.Events
{
    public class CloseEditSettingsEvent : CompositePresentationEvent<object>
    {
    }
}
