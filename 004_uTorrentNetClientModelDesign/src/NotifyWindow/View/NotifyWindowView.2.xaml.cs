using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace uTorrentNetClient.ModelDesign.NotifyWindow.View
{
    /// <summary>
    /// Interaction logic for NotifyWindow.xaml
    /// </summary>
    public partial class NotifyWindowView : UserControl
    {
        public NotifyWindowView()
        {
            // Loads the markup for the notify window view only.
            InitializeComponent();

        }
    }
}
