/*
 * Plain data holder that bundles the current AppSetting, whether the settings view should be
 * shown, and the list of group mappings. These three values travel together as one payload, for
 * example of CloseSettingsEvent.
 */
using System.Collections.Generic;

namespace uTorrentNetClient.ModelDesign.Helper
{
    public class CloseSettingsHelper
    {

        private AppSetting _appSetting;
        private bool _showEditSettings;
        /// <summary>
        /// May be null, because nothing in this class creates the list.
        /// </summary>
        private List<SettingsGroupMapping> _groupMappings;

        /// <summary>
        /// die aktuellen Einstellungen
        /// </summary>
        public AppSetting AppSetting
        {
            get { return _appSetting; }
            set { _appSetting = value; }
        }

        /// <summary>
        /// ist das SettingsView Visible?
        /// </summary>
        public bool ShowEditSettings
        {
            get { return _showEditSettings; }
            set { _showEditSettings = value; }
        }

        /// <summary>
        /// Gruppen Einstellungen
        /// </summary>
        public List<SettingsGroupMapping> GroupMappings
        {
            get { return _groupMappings; }
            set { _groupMappings = value; }
        }
    }
}
