using uTorrentNetClient.ModelDesign.Helper;
using Microsoft.Practices.Composite.Presentation.Events;

namespace uTorrentNetClient.ModelDesign.Events
{
    /// <summary>
    /// Aktualisiert die Informationen beim NotifyTooltip
    /// </summary>
    public class UpdateNotifyToolTipInfoEvent : CompositePresentationEvent<string>
    {
    }
}
