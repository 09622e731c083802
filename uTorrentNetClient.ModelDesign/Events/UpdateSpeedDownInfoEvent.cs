/*
 * Prism event carrying a SpeedHelper payload; the type itself identifies the event.
 */
using Cleverscape.UTorrentClient.WebClient;
using Microsoft.Practices.Composite.Presentation.Events;
using uTorrentNetClient.ModelDesign.Helper;

namespace uTorrentNetClient.ModelDesign.Events
{
    public class UpdateSpeedDownInfoEvent : CompositePresentationEvent<SpeedHelper>
    {
    }
}
