using System.Configuration;

namespace uTorrentNetClient.ModelDesign.ConfigurationHandling
{
    /// <summary>
    /// Konfiguration des Plugins
    /// </summary>
    public class ConfigRepository
    {
		#region Properties

        /// <summary>
        /// Lesen von settingspath aus app.config((uTorrentNetClient.ModelDesign)
        /// </summary>
        public string SettingsPath
        {
            // Returns null when app.config has no SettingsPath entry in appSettings.
            get { return ConfigurationManager.AppSettings["SettingsPath"]; }
        }

		#endregion
	}
}
