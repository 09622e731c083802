/*
 * Connects to the torrent client's web interface with the configured address and credentials and
 * returns, for each torrent in an accepted state, its hash, name, file names and the client's
 * download folder. The folder comes from a client setting named by downloadFolderPropKey, and a
 * missing or non-string setting raises an ArgumentException that ends the caller's pass.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cleverscape.UTorrentClient.WebClient;

namespace SZipHandler
{
    public class uTorrentConnector
    {
        private string _server;
        private int _port;
        private string _user;
        private string _password;
        private readonly string _downloadFolderPropKey;
        /// <summary>
        /// Not used by any method of this class.
        /// </summary>
        private readonly string hash = Guid.NewGuid().ToString();

        public uTorrentConnector(string server, int port, string user, string password, string downloadFolderPropKey)
        {
            _server = server;
            _port = port;
            _user = user;
            _password = password;
            _downloadFolderPropKey = downloadFolderPropKey;
        }

        public Entities.TorrentFilesHelper[] GetTorrentFiles()
        {
            List<Entities.TorrentFilesHelper> helpers = new List<Entities.TorrentFilesHelper>();
            // The address is built as server:port, so localhost and 8080 give "localhost:8080"; a
            // new client is created and disposed on each call.
            using (UTorrentWebClient client = new UTorrentWebClient($"{_server}:{_port}", _user, _password, 10))
            {
                TorrentCollection torrents = client.Torrents;

                // The negated conjunction reduces to Downloading, Pending, Paused or Finished; a
                // torrent in any other simple status is skipped.
                foreach (Torrent torrent in torrents
                    .Where(x => !(x.SimpleStatus != TorrentSimpleStatus.Downloading
                        && x.SimpleStatus != TorrentSimpleStatus.Pending
                        && x.SimpleStatus != TorrentSimpleStatus.Paused)
                        || x.SimpleStatus == TorrentSimpleStatus.Finished))
                {
                    Entities.TorrentFilesHelper torrentHelper = new Entities.TorrentFilesHelper()
                    {
                        Files = torrent.Files.Select(x => x.Name).ToArray(),
                        Folder = getDownloadFolder(client),
                        Hash = torrent.Hash,
                        Name = torrent.Name
                    };
                    helpers.Add(torrentHelper);
                }
            }

            return helpers.ToArray();
        }

        private string getDownloadFolder(UTorrentWebClient client)
        {
            SettingsCollection settings = client.Settings;
            SettingBase setting = settings.FirstOrDefault(x => x.Name == _downloadFolderPropKey);
            if (setting == null)
                throw new ArgumentException("DownloadFolderPropKey not found!");
            // Only a string-typed setting is accepted as the folder path.
            switch (setting.Type)
            {
                case SettingType.String:
                    SettingString value = (SettingString)setting;
                    return value.Value;
                default:
                    throw new ArgumentException("Wrong DownloadFolderPropKey!");
            }
        }
    }
}
