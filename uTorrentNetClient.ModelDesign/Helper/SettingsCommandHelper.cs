/*
 * Pairs an AppSetting with the UTorrentWebClient used for uTorrent settings. Both references are
 * set once in the constructor, and the setters are private, so callers cannot swap either
 * reference later.
 */
using Cleverscape.UTorrentClient.WebClient;

namespace uTorrentNetClient.ModelDesign.Helper
{
    /// <summary>
    /// Aktualisiert Einstellungen von uTorrent
    /// </summary>
    public class SettingsCommandHelper
    {
        private AppSetting _appSetting;
        private UTorrentWebClient _webClient;

        /// <summary>
        /// Neither argument is checked, so a null value is stored as it is.
        /// </summary>
        public SettingsCommandHelper(AppSetting appSetting, UTorrentWebClient webClient)
        {
            this.AppSetting = appSetting;
            this.WebClient = webClient;
        }

        /// <summary>
        /// Die einzustellende  AppSettings
        /// </summary>
        public AppSetting AppSetting
        {
            get { return _appSetting; }
            private set { _appSetting = value; }
        }

        /// <summary>
        /// Das verwendete Client
        /// </summary>
        public UTorrentWebClient WebClient
        {
            get { return _webClient; }
            private set { _webClient = value; }
        }
    }
}
