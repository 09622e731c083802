/*
 * WPF code-behind that loads the settings XAML and routes ISettingsView's write-only DataContext
 * to the control's own DataContext, so a model can bind through the interface.
 */
using System.Windows;
using System.Windows.Controls;
using uTorrentNetClient.ModelDesign.Contracts;

namespace uTorrentNetClient.ModelDesign.Settings.View
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl, ISettingsView
    {
        public SettingsView()
        {
            InitializeComponent();
        }

		#region ISettingsView Members

		object ISettingsView.DataContext
		{
			set {this.DataContext = value; }
		}

		#endregion
	}
}
