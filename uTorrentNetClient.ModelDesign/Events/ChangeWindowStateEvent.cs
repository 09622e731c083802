using Microsoft.Practices.Composite.Presentation.Events;
using System.Windows;

namespace uTorrentNetClient.ModelDesign.Events
{
    /// <summary>
    /// Ändert den Status des Main Views
    /// </summary>
    public class ChangeWindowStateEvent : CompositePresentationEvent<WindowState>
    {
    }
}
