/*
 * Composite event that hands a CloseSettingsHelper payload to subscribers through the event
 * aggregator.
 */
using Microsoft.Practices.Composite.Presentation.Events;
using uTorrentNetClient.ModelDesign.Helper;

namespace uTorrentNetClient.ModelDesign.Events
{
    public class CloseSettingsEvent : CompositePresentationEvent<CloseSettingsHelper>
    {
    }
}
