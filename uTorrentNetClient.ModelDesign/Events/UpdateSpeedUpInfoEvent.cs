using Microsoft.Practices.Composite.Presentation.Events;
using uTorrentNetClient.ModelDesign.Helper;

namespace uTorrentNetClient.ModelDesign.Events
{
    /// <summary>
    /// Aktualisiert UploadGeschwindigkeitsanzeige
    /// </summary>
    public class UpdateSpeedUpInfoEvent : CompositePresentationEvent<SpeedHelper>
    {
    }
}
