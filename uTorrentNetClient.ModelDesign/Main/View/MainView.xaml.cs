/*
 * Code-behind for the main user control, exposed through IMainView; the constructor only calls
 * InitializeComponent to build the content declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using uTorrentNetClient.ModelDesign.Contracts;
using Cleverscape.UTorrentClient.WebClient;
using uTorrentNetClient.ModelDesign.Helper;
using System.Timers;
using System.Windows.Media.Animation;


namespace uTorrentNetClient.ModelDesign.Main.View
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl, IMainView
    {
        public MainView()
        {

            InitializeComponent();
        }
    }
}
