// Stand-in for the uTorrent Web UI client library that the project was built against: only the
// members that the project calls, written for this project. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Cleverscape.UTorrentClient.WebClient
{
    /// <summary>
    /// Talks to a uTorrent Web UI over HTTP. The constructor logs in and loads the torrent list;
    /// with auto update the list is loaded again every few seconds, and what changed is told by
    /// events, raised on the synchronization context of the thread that built the client.
    /// </summary>
    public class UTorrentWebClient : IDisposable
    {
        #region Felder

        private readonly Uri _baseUri;
        private readonly string _authorization;
        private readonly CookieContainer _cookies = new CookieContainer();
        private readonly SynchronizationContext _context;
        private readonly object _reloadLock = new object();
        private readonly string _token;
        private Timer _timer;
        private volatile TorrentCollection _torrents;
        private SettingsCollection _settings;
        private bool _disposed;

        #endregion

        #region Ctor

        public UTorrentWebClient(string address, string user, string password, int seconds)
            : this(address, user, password, false, seconds)
        {
        }

        /// <summary>
        /// Throws when the server cannot be reached or refuses the login. The address is
        /// "host:port", with or without "http://".
        /// </summary>
        public UTorrentWebClient(string address, string user, string password, bool autoUpdate, int seconds)
        {
            _baseUri = new Uri((address.Contains("://") ? address : "http://" + address).TrimEnd('/') + "/gui/");
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            _context = SynchronizationContext.Current;

            Match token = Regex.Match(download("token.html", null), "id=['\"]token['\"][^>]*>([^<]*)<");
            if (!token.Success)
                throw new WebException("The server sent no token.");
            _token = token.Groups[1].Value;
            _torrents = loadTorrents();

            AutoUpdate = autoUpdate;
            if (autoUpdate)
                _timer = new Timer(o => reload(), null, TimeSpan.FromSeconds(seconds), TimeSpan.FromSeconds(seconds));
        }

        #endregion

        #region Events

        public event TorrentEventHandler TorrentAdded;
        public event TorrentEventHandler TorrentFinishedDownloading;
        public event TorrentEventHandler TorrentStarted;
        public event TorrentEventHandler TorrentStopped;
        public event TorrentEventHandler TorrentPaused;
        public event TorrentEventHandler TorrentUnPaused;
        public event EventHandler TorrentsUpdated;

        #endregion

        #region Properties

        /// <summary>
        /// The list as last loaded.
        /// </summary>
        public TorrentCollection Torrents
        {
            get { return _torrents; }
        }

        /// <summary>
        /// Loaded from the server when first read.
        /// </summary>
        public SettingsCollection Settings
        {
            get
            {
                if (_settings == null)
                    _settings = loadSettings();
                return _settings;
            }
        }

        /// <summary>
        /// False once a load or a command has failed: the client then no longer updates.
        /// </summary>
        public bool AutoUpdate { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sends the .torrent file to the server, which adds and starts it.
        /// </summary>
        public void AddTorrent(string file)
        {
            string boundary = "----" + Guid.NewGuid().ToString("N");
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\n"
                + "Content-Disposition: form-data; name=\"torrent_file\"; filename=\"" + Path.GetFileName(file) + "\"\r\n"
                + "Content-Type: application/x-bittorrent\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            byte[] body = head.Concat(File.ReadAllBytes(file)).Concat(tail).ToArray();
            send("action=add-file", body, "multipart/form-data; boundary=" + boundary);
        }

        public void TorrentStart(Torrent torrent)
        {
            Send("action=start&hash=" + torrent.Hash);
        }

        public void TorrentStop(Torrent torrent)
        {
            Send("action=stop&hash=" + torrent.Hash);
        }

        public void TorrentPause(Torrent torrent)
        {
            Send("action=pause&hash=" + torrent.Hash);
        }

        public void TorrentUnPause(Torrent torrent)
        {
            Send("action=unpause&hash=" + torrent.Hash);
        }

        public void TorrentReCheck(Torrent torrent)
        {
            Send("action=recheck&hash=" + torrent.Hash);
        }

        public void TorrentRemove(Torrent torrent, bool removeData)
        {
            Send((removeData ? "action=removedata&hash=" : "action=remove&hash=") + torrent.Hash);
        }

        /// <summary>
        /// Stops the updates; no event is raised after this.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            AutoUpdate = false;
            if (_timer != null)
                _timer.Dispose();
        }

        /// <summary>
        /// Asks the server and reads its JSON answer; throws when the request fails.
        /// </summary>
        internal JObject Request(string query)
        {
            return JObject.Parse(download("?token=" + Uri.EscapeDataString(_token) + "&" + query, null));
        }

        /// <summary>
        /// Carries out a command, then loads the list again so that its effect is told. A command
        /// that fails is taken as a lost connection.
        /// </summary>
        internal void Send(string query)
        {
            send(query, null, null);
        }

        internal string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        private void send(string query, byte[] body, string contentType)
        {
            try
            {
                download("?token=" + Uri.EscapeDataString(_token) + "&" + query, body, contentType);
            }
            catch (WebException)
            {
                connectionLost();
                return;
            }
            reload();
        }

        /// <summary>
        /// A GET, or a POST when a body is given, with the login and the session cookie.
        /// </summary>
        private string download(string relative, byte[] body, string contentType = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(_baseUri, relative));
            request.Headers[HttpRequestHeader.Authorization] = _authorization;
            request.CookieContainer = _cookies;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private TorrentCollection loadTorrents()
        {
            JArray rows = (JArray)Request("list=1")["torrents"];
            return new TorrentCollection(rows.Select(x => new Torrent(this, (JArray)x)).ToList());
        }

        private SettingsCollection loadSettings()
        {
            List<SettingBase> settings = new List<SettingBase>();
            foreach (JArray row in Request("action=getsettings")["settings"])
            {
                string name = (string)row[0];
                string value = (string)row[2];
                switch ((SettingType)(int)row[1])
                {
                    case SettingType.Integer:
                        settings.Add(new SettingBase<int>(this, name, SettingType.Integer, int.Parse(value)));
                        break;
                    case SettingType.Boolean:
                        settings.Add(new SettingBase<bool>(this, name, SettingType.Boolean, bool.Parse(value)));
                        break;
                    default:
                        settings.Add(new SettingString(this, name, value));
                        break;
                }
            }
            return new SettingsCollection(settings);
        }

        /// <summary>
        /// Loads the list again and raises an event for each change against the list before: a
        /// new hash, a download reaching 100 %, a start, stop, pause or unpause; then
        /// TorrentsUpdated. A failed load ends the updates.
        /// </summary>
        private void reload()
        {
            List<Action> changes = new List<Action>();
            lock (_reloadLock)
            {
                if (_disposed)
                    return;
                TorrentCollection fresh;
                try
                {
                    fresh = loadTorrents();
                }
                catch (Exception)
                {
                    connectionLost();
                    return;
                }
                foreach (Torrent torrent in fresh)
                {
                    Torrent before = _torrents.FirstOrDefault(x => x.Hash == torrent.Hash);
                    if (before == null)
                    {
                        changes.Add(() => raise(TorrentAdded, torrent));
                        continue;
                    }
                    if (before.Progress < 1000 && torrent.Progress >= 1000)
                        changes.Add(() => raise(TorrentFinishedDownloading, torrent));
                    if (before.Started != torrent.Started)
                        changes.Add(() => raise(torrent.Started ? TorrentStarted : TorrentStopped, torrent));
                    if (before.Paused != torrent.Paused)
                        changes.Add(() => raise(torrent.Paused ? TorrentPaused : TorrentUnPaused, torrent));
                }
                _torrents = fresh;
            }
            changes.Add(updated);
            post(() => changes.ForEach(x => x()));
        }

        /// <summary>
        /// Ends the updates and tells it by TorrentsUpdated, whose handlers find AutoUpdate false.
        /// </summary>
        private void connectionLost()
        {
            AutoUpdate = false;
            if (_timer != null)
                _timer.Dispose();
            post(updated);
        }

        private void updated()
        {
            EventHandler handler = TorrentsUpdated;
            if (handler != null && !_disposed)
                handler(this, EventArgs.Empty);
        }

        private void raise(TorrentEventHandler handler, Torrent torrent)
        {
            if (handler != null && !_disposed)
                handler(this, new TorrentEventArgs(torrent));
        }

        /// <summary>
        /// Runs the action on the context that built the client, or here where it had none.
        /// </summary>
        private void post(Action action)
        {
            if (_context != null)
                _context.Post(o => action(), null);
            else
                action();
        }

        #endregion
    }
}
