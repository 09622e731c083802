/*
 * Code-behind for the notification pop-up user control; its constructor only builds the content
 * declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace uTorrentNetClient.ModelDesign.NotifyWindow.Popup
{
    /// <summary>
    /// Interaction logic for PopUpView.xaml
    /// </summary>
    public partial class PopUpView : UserControl
    {
        public PopUpView()
        {
            InitializeComponent();
        }
    }
}
