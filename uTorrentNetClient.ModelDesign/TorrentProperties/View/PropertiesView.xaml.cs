/*
 * User control whose code-behind only loads its XAML and lets code holding just IPropertiesView
 * set its DataContext; the interface property is write-only and forwards to the WPF DataContext.
 */
using uTorrentNetClient.ModelDesign.Contracts;

namespace uTorrentNetClient.ModelDesign.TorrentProperties.View
{
    /// <summary>
    /// Interaction logic for PropertiesView.xaml
    /// </summary>
    public partial class PropertiesView : global::System.Windows.Controls.UserControl, IPropertiesView
    {
        public PropertiesView()
        {
            InitializeComponent();
        }
        #region Implementation of IPropertiesView

        object IPropertiesView.DataContext
        {
            set { this.DataContext = value; }
        }

        #endregion
    }
}
