/*
 * Code-behind for the settings-editing user control, exposed through IEditSettingsView; its
 * constructor only calls InitializeComponent to build the XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using uTorrentNetClient.ModelDesign.Contracts;

namespace uTorrentNetClient.ModelDesign.EditSettings.View
{
    /// <summary>
    /// Interaction logic for EditSettingsView.xaml
    /// </summary>
    public partial class EditSettingsView : UserControl, IEditSettingsView
    {
        public EditSettingsView()
        {
            InitializeComponent();
        }
    }
}
