// This file is part of a stand-in for the uTorrent program's Web UI, written for this project's tests
// and README; it is not the real uTorrent program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UTorrentStandIn
{
    /// <summary>
    /// Stands in for uTorrent's Web UI server: serves the protocol of webui-protocol.md on
    /// http://127.0.0.1:PORT/gui/, keeping torrents and settings in memory. The bytes of a torrent's
    /// files found in the download folder count as downloaded; there are no peers.
    /// </summary>
    public class StandInServer : IDisposable
    {
        #region Fields

        /// <summary>The build number every answer carries.</summary>
        public const int Build = 25406;

        private readonly object _lock = new object();
        private readonly string _user;
        private readonly string _password;
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly List<StandInTorrent> _torrents = new List<StandInTorrent>();
        private readonly List<Setting> _settings = new List<Setting>();
        private HttpListener _listener;

        #endregion

        #region Constructor

        /// <summary>
        /// Makes a server for the port, the download folder (made when missing), and the Basic auth pair.
        /// </summary>
        public StandInServer(int port, string downloadFolder, string user, string password)
        {
            Port = port;
            DownloadFolder = Path.GetFullPath(downloadFolder);
            Directory.CreateDirectory(DownloadFolder);
            _user = user;
            _password = password;
            // Only these eight settings exist, so getsettings lists just them and setsetting
            // refuses any other name, while the real client keeps many more settings.
            _settings.Add(new Setting { Name = "dir_active_download", Type = 2, Value = DownloadFolder });
            _settings.Add(new Setting { Name = "max_active_downloads", Type = 0, Value = "5" });
            _settings.Add(new Setting { Name = "max_active_torrent", Type = 0, Value = "8" });
            _settings.Add(new Setting { Name = "max_ul_rate", Type = 0, Value = "0" });
            _settings.Add(new Setting { Name = "max_dl_rate", Type = 0, Value = "0" });
            _settings.Add(new Setting { Name = "dht", Type = 1, Value = "true" });
            _settings.Add(new Setting { Name = "pex", Type = 1, Value = "true" });
            _settings.Add(new Setting { Name = "webui.port", Type = 0, Value = port.ToString(CultureInfo.InvariantCulture) });
        }

        #endregion

        #region Properties

        /// <summary>The port served on 127.0.0.1.</summary>
        public int Port { get; }

        /// <summary>Full path of the download folder.</summary>
        public string DownloadFolder { get; }

        /// <summary>The listener's prefix, http://127.0.0.1:PORT/gui/.</summary>
        public string BaseAddress => "http://127.0.0.1:" + Port + "/gui/";

        #endregion

        #region Start and stop

        /// <summary>
        /// Starts listening; requests are answered on the thread pool until <see cref="Dispose"/>.
        /// </summary>
        public void Start()
        {
            if (_listener != null)
                throw new InvalidOperationException("The server is already started.");
            HttpListener listener = new HttpListener { AuthenticationSchemes = AuthenticationSchemes.Anonymous };
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            _listener = listener;
            new Thread(() => listen(listener)) { IsBackground = true, Name = "UTorrentStandIn" }.Start();
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Dispose()
        {
            HttpListener listener = Interlocked.Exchange(ref _listener, null);
            listener?.Close();
        }

        private void listen(HttpListener listener)
        {
            while (true)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => handle(context));
                }
                catch (Exception e) when (e is ObjectDisposedException || Volatile.Read(ref _listener) != listener)
                {
                    // Disposed: stop the loop.
                    return;
                }
                catch (HttpListenerException)
                {
                    // A failed accept; keep serving.
                }
            }
        }

        #endregion

        #region Requests

        private void handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string body;
            try
            {
                response.ContentType = "application/json; charset=utf-8";
                body = answer(context.Request, response);
            }
            catch (Exception e)
            {
                response.StatusCode = e is RequestException refused ? refused.StatusCode : 500;
                if (response.StatusCode == 401)
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"uTorrent\"");
                response.ContentType = "text/plain; charset=utf-8";
                body = e.Message;
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private string answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            checkAuthorization(request);
            string path = request.Url.AbsolutePath;
            if (path == "/gui/token.html")
            {
                string token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
                string guid = Guid.NewGuid().ToString("N").Substring(0, 20);
                lock (_lock)
                    _tokens[token] = guid;
                response.AddHeader("Set-Cookie", "GUID=" + guid + "; path=/");
                response.ContentType = "text/html; charset=utf-8";
                return "<html><div id='token' style='display:none;'>" + token + "</div></html>";
            }
            if (path != "/gui/")
                throw new RequestException(404, "Not found.");

            Dictionary<string, List<string>> query = parseQuery(request.Url.Query);
            checkToken(request, query);
            string action = first(query, "action");
            StandInTorrent added = null;
            if (first(query, "list") != "1" && action == "add-file")
            {
                if (request.HttpMethod != "POST")
                    throw new RequestException(400, "add-file needs POST.");
                try
                {
                    added = StandInTorrent.Parse(readFormFile(request, "torrent_file"));
                }
                catch (FormatException e)
                {
                    throw new RequestException(400, "Not a usable torrent: " + e.Message);
                }
            }

            StringBuilder json = new StringBuilder("{\"build\":" + Build);
            lock (_lock)
            {
                // Every list is sent in full, with no labels and no cache ID for later partial
                // lists, which the real client includes in its list answer.
                if (first(query, "list") == "1")
                    appendList(json);
                else if (added != null)
                {
                    if (!_torrents.Any(t => t.Hash == added.Hash))
                        _torrents.Add(added);
                }
                else if (action != null)
                    doAction(action, query, json);
            }
            return json.Append('}').ToString();
        }

        private void doAction(string action, Dictionary<string, List<string>> query, StringBuilder json)
        {
            switch (action)
            {
                case "getfiles":
                    StandInTorrent owner = findTorrent(required(query, "hash"));
                    json.Append(",\"files\":[").Append(quote(owner.Hash)).Append(",[");
                    json.Append(string.Join(",", owner.Files.Select(f => "[" + quote(f.Name) + "," + f.Length + ","
                        + owner.GetDownloaded(DownloadFolder, f) + "," + f.Priority + "]")));
                    json.Append("]]");
                    break;
                case "getprops":
                    StandInTorrent props = findTorrent(required(query, "hash"));
                    json.Append(",\"props\":[{\"hash\":").Append(quote(props.Hash)).Append(",\"trackers\":").Append(quote(props.Trackers));
                    foreach (string name in StandInTorrent.PropNames)
                        json.Append(",").Append(quote(name)).Append(":").Append(props.Props[name]);
                    json.Append("}]");
                    break;
                case "setprops":
                    StandInTorrent target = findTorrent(required(query, "hash"));
                    foreach (KeyValuePair<string, string> pair in pairs(query))
                    {
                        if (pair.Key == "trackers")
                            target.Trackers = pair.Value;
                        else if (target.Props.ContainsKey(pair.Key))
                            target.Props[pair.Key] = integer(pair.Value);
                        else
                            throw new RequestException(400, "Unknown prop " + pair.Key + ".");
                    }
                    break;
                case "getsettings":
                    json.Append(",\"settings\":[");
                    json.Append(string.Join(",", _settings.Select(s => "[" + quote(s.Name) + "," + s.Type + "," + quote(s.Value) + "]")));
                    json.Append("]");
                    break;
                case "setsetting":
                    foreach (KeyValuePair<string, string> pair in pairs(query))
                    {
                        Setting setting = _settings.FirstOrDefault(s => s.Name == pair.Key)
                            ?? throw new RequestException(400, "Unknown setting " + pair.Key + ".");
                        if (setting.Type == 0)
                            setting.Value = integer(pair.Value).ToString(CultureInfo.InvariantCulture);
                        else if (setting.Type == 1)
                            setting.Value = pair.Value == "true" || pair.Value == "false"
                                ? pair.Value : throw new RequestException(400, "Not a boolean: " + pair.Value);
                        else
                            setting.Value = pair.Value;
                    }
                    break;
                case "setprio":
                    StandInTorrent torrent = findTorrent(required(query, "hash"));
                    long priority = integer(required(query, "p"));
                    if (priority < 0 || priority > 3)
                        throw new RequestException(400, "Priority must be 0 to 3.");
                    foreach (string index in values(query, "f"))
                    {
                        long i = integer(index);
                        if (i < 0 || i >= torrent.Files.Count)
                            throw new RequestException(400, "No file " + index + ".");
                        torrent.Files[(int)i].Priority = (int)priority;
                    }
                    break;
                default:
                    if (!new[] { "start", "stop", "pause", "unpause", "recheck", "remove", "removedata" }.Contains(action))
                        throw new RequestException(400, "Unknown action " + action + ".");
                    foreach (StandInTorrent chosen in values(query, "hash").Select(findTorrent).ToList())
                        changeState(action, chosen);
                    break;
            }
        }

        private void changeState(string action, StandInTorrent torrent)
        {
            const int started = StandInTorrent.StatusStarted | StandInTorrent.StatusChecked | StandInTorrent.StatusLoaded;
            // A recheck reaches none of these branches and leaves the torrent as it is, while the
            // real client checks the torrent's data again.
            if (action == "start")
                torrent.Status = started;
            else if (action == "stop")
                torrent.Status = StandInTorrent.StatusChecked | StandInTorrent.StatusLoaded;
            else if (action == "pause" && (torrent.Status & StandInTorrent.StatusStarted) != 0)
                torrent.Status |= StandInTorrent.StatusPaused;
            else if (action == "unpause")
                torrent.Status &= ~StandInTorrent.StatusPaused;
            else if (action == "remove" || action == "removedata")
            {
                _torrents.Remove(torrent);
                if (action == "removedata")
                    deleteData(torrent);
            }
        }

        private void appendList(StringBuilder json)
        {
            json.Append(",\"torrents\":[");
            for (int i = 0; i < _torrents.Count; i++)
            {
                StandInTorrent t = _torrents[i];
                long size = t.Size;
                long downloaded = t.Files.Sum(f => t.GetDownloaded(DownloadFolder, f));
                bool complete = downloaded >= size;
                long progress = size == 0 ? 1000 : downloaded * 1000 / size;
                // Uploaded bytes, ratio, upload and download speeds, and the peer and seed counts
                // are fixed at zero, and the label is empty, where the real client reports live
                // values.
                json.Append(i == 0 ? "[" : ",[").Append(quote(t.Hash)).Append(',').Append(t.Status).Append(',').Append(quote(t.Name))
                    .Append(',').Append(size).Append(',').Append(progress).Append(',').Append(downloaded)
                    .Append(",0,0,0,0,").Append(complete ? 0 : -1).Append(",\"\",0,0,0,0,").Append(complete ? 65536 : 0)
                    .Append(',').Append(i + 1).Append(',').Append(size - downloaded).Append(']');
            }
            json.Append(']');
        }

        private void deleteData(StandInTorrent torrent)
        {
            foreach (StandInFile file in torrent.Files)
            {
                string path = torrent.GetFilePath(DownloadFolder, file);
                if (File.Exists(path))
                    File.Delete(path);
            }
            string folder = Path.Combine(DownloadFolder, torrent.Name);
            if (torrent.IsMultiFile && Directory.Exists(folder))
                deleteEmptyFolders(folder);
        }

        /// <summary>
        /// Deletes the folder's empty subfolders, then the folder itself when nothing is left in it.
        /// </summary>
        private static void deleteEmptyFolders(string folder)
        {
            foreach (string sub in Directory.GetDirectories(folder))
                deleteEmptyFolders(sub);
            if (!Directory.EnumerateFileSystemEntries(folder).Any())
                Directory.Delete(folder);
        }

        #endregion

        #region Request helpers

        private void checkAuthorization(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                    int colon = pair.IndexOf(':');
                    if (colon >= 0 && pair.Substring(0, colon) == _user && pair.Substring(colon + 1) == _password)
                        return;
                }
                catch (FormatException)
                {
                    // Falls through to 401.
                }
            }
            throw new RequestException(401, "Unauthorized.");
        }

        private void checkToken(HttpListenerRequest request, Dictionary<string, List<string>> query)
        {
            string token = first(query, "token");
            string cookie = (request.Headers["Cookie"] ?? "").Split(';').Select(c => c.Trim())
                .Where(c => c.StartsWith("GUID=", StringComparison.Ordinal)).Select(c => c.Substring(5)).FirstOrDefault();
            lock (_lock)
            {
                if (token == null || !_tokens.TryGetValue(token, out string guid) || guid != cookie)
                    throw new RequestException(400, "Invalid request (token or GUID cookie missing or wrong).");
            }
        }

        private StandInTorrent findTorrent(string hash)
        {
            return _torrents.FirstOrDefault(t => string.Equals(t.Hash, hash, StringComparison.OrdinalIgnoreCase))
                ?? throw new RequestException(400, "No torrent " + hash + ".");
        }

        private static Dictionary<string, List<string>> parseQuery(string query)
        {
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            foreach (string item in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = item.IndexOf('=');
                string key = Uri.UnescapeDataString((equals < 0 ? item : item.Substring(0, equals)).Replace('+', ' '));
                string value = equals < 0 ? "" : Uri.UnescapeDataString(item.Substring(equals + 1).Replace('+', ' '));
                if (!result.ContainsKey(key))
                    result[key] = new List<string>();
                result[key].Add(value);
            }
            return result;
        }

        private static List<string> values(Dictionary<string, List<string>> query, string key)
        {
            return query.TryGetValue(key, out List<string> list) ? list : throw new RequestException(400, "Missing " + key + ".");
        }

        private static string first(Dictionary<string, List<string>> query, string key)
        {
            return query.TryGetValue(key, out List<string> list) ? list[0] : null;
        }

        private static string required(Dictionary<string, List<string>> query, string key)
        {
            return values(query, key)[0];
        }

        /// <summary>
        /// The s=KEY&amp;v=VALUE pairs of setprops and setsetting, matched by position.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> pairs(Dictionary<string, List<string>> query)
        {
            List<string> keys = values(query, "s");
            List<string> vals = values(query, "v");
            if (keys.Count != vals.Count)
                throw new RequestException(400, "Every s needs a v.");
            return keys.Zip(vals, (k, v) => new KeyValuePair<string, string>(k, v)).ToList();
        }

        private static long integer(string text)
        {
            if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long value))
                return value;
            throw new RequestException(400, "Not an integer: " + text);
        }

        private static string quote(string text)
        {
            StringBuilder b = new StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                    b.Append('\\').Append(c);
                else if (c == '\r')
                    b.Append("\\r");
                else if (c == '\n')
                    b.Append("\\n");
                else if (c < 0x20)
                    b.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    b.Append(c);
            }
            return b.Append('"').ToString();
        }

        /// <summary>
        /// Takes the bytes of the multipart/form-data part named <paramref name="field"/>, exactly.
        /// </summary>
        private static byte[] readFormFile(HttpListenerRequest request, string field)
        {
            string contentType = request.ContentType ?? "";
            Match boundary = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (!contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || !boundary.Success)
                throw new RequestException(400, "Expected multipart/form-data with a boundary.");
            byte[] body;
            using (MemoryStream buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            // Latin-1 keeps one char per byte, so offsets in the text are offsets in the body.
            string text = Encoding.GetEncoding(28591).GetString(body);
            string delimiter = "\r\n--" + boundary.Groups[1].Value;
            Regex name = new Regex("\\bname=\"?" + Regex.Escape(field) + "(\"|;|\\s|$)", RegexOptions.IgnoreCase);
            int at = text.IndexOf(delimiter.Substring(2), StringComparison.Ordinal);
            while (at >= 0)
            {
                int headersStop = text.IndexOf("\r\n\r\n", at, StringComparison.Ordinal);
                int next = headersStop < 0 ? -1 : text.IndexOf(delimiter, headersStop, StringComparison.Ordinal);
                if (next < 0)
                    break;
                if (name.IsMatch(text.Substring(at, headersStop - at)))
                    return body.Skip(headersStop + 4).Take(next - headersStop - 4).ToArray();
                at = next + 2;
            }
            throw new RequestException(400, "No part named " + field + ".");
        }

        #endregion

        #region Nested types

        /// <summary>
        /// A request the server refuses with the given HTTP status.
        /// </summary>
        private class RequestException : Exception
        {
            public RequestException(int statusCode, string message) : base(message)
            {
                StatusCode = statusCode;
            }

            public int StatusCode { get; }
        }

        /// <summary>
        /// One setting: NAME, TYPE (0 integer, 1 boolean, 2 string) and VALUE as a string.
        /// </summary>
        private class Setting
        {
            public string Name { get; set; }
            public int Type { get; set; }
            public string Value { get; set; }
        }

        #endregion
    }
}
