// Stand-in for the uTorrent Web UI client library that the project was built against: only the
// members that the project calls, written for this project. See README.md.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Cleverscape.UTorrentClient.WebClient
{
    /// <summary>
    /// One torrent from the server's list. Its files and its properties are asked for when first
    /// read; setting a property sends it to the server.
    /// </summary>
    public class Torrent
    {
        #region Felder

        private const int STARTED = 1, CHECKING = 2, ERROR = 16, PAUSED = 32, QUEUED = 64;

        private readonly UTorrentWebClient _client;
        private List<TorrentFile> _files;
        private JObject _props;

        #endregion

        #region Ctor

        /// <summary>
        /// Reads one row of the list: HASH, STATUS, NAME, SIZE, PROGRESS, DOWNLOADED, UPLOADED,
        /// RATIO, UPSPEED, DOWNSPEED, ETA, LABEL, PEERS_CONNECTED, PEERS_SWARM, SEEDS_CONNECTED,
        /// SEEDS_SWARM, AVAILABILITY, QUEUE_ORDER, REMAINING.
        /// </summary>
        internal Torrent(UTorrentWebClient client, JArray row)
        {
            _client = client;
            Hash = (string)row[0];
            Status = (int)row[1];
            Name = (string)row[2];
            SizeTotalBytes = (long)row[3];
            Progress = (int)row[4];
            ProgressPercent = Progress / 10m;
            SizeDownloadedBytes = (long)row[5];
            SizeUploadedBytes = (long)row[6];
            SeedRatio = (long)row[7] / 1000m;
            SpeedUploadBytes = (long)row[8];
            SpeedDownloadBytes = (long)row[9];
            TimeEstimate = (long)row[10] < 0 ? TimeSpan.MaxValue : TimeSpan.FromSeconds((long)row[10]);
            Label = (string)row[11];
            Peers = string.Format("{0} ({1})", row[12], row[13]);
            Seeds = string.Format("{0} ({1})", row[14], row[15]);
            SeedsPeersRatio = (long)row[13] == 0 ? ((long)row[15] == 0 ? 0 : decimal.MaxValue) : (decimal)(long)row[15] / (long)row[13];
            Availability = (long)row[16] / 65536m;
            QueueOrder = (int)row[17];
            SizeRemainingBytes = (long)row[18];
            SimpleStatus = toSimpleStatus(Status, Progress);
        }

        #endregion

        #region Properties

        public string Hash { get; private set; }
        public string Name { get; private set; }
        public string Label { get; private set; }
        public string Seeds { get; private set; }
        public string Peers { get; private set; }
        public TorrentSimpleStatus SimpleStatus { get; private set; }
        public int QueueOrder { get; private set; }
        public long SizeTotalBytes { get; private set; }
        public long SizeDownloadedBytes { get; private set; }
        public long SizeRemainingBytes { get; private set; }
        public long SizeUploadedBytes { get; private set; }
        public long SpeedDownloadBytes { get; private set; }
        public long SpeedUploadBytes { get; private set; }
        public decimal ProgressPercent { get; private set; }
        public decimal SeedsPeersRatio { get; private set; }
        public decimal SeedRatio { get; private set; }
        public decimal Availability { get; private set; }

        /// <summary>
        /// TimeSpan.MaxValue when the server knows no end.
        /// </summary>
        public TimeSpan TimeEstimate { get; private set; }

        /// <summary>
        /// The status bits as the server sent them.
        /// </summary>
        internal int Status { get; private set; }

        /// <summary>
        /// Per mille, 1000 when complete.
        /// </summary>
        internal int Progress { get; private set; }

        internal bool Started
        {
            get { return (Status & STARTED) != 0; }
        }

        internal bool Paused
        {
            get { return (Status & PAUSED) != 0; }
        }

        public IEnumerable<TorrentFile> Files
        {
            get
            {
                if (_files == null)
                {
                    JArray files = (JArray)_client.Request("action=getfiles&hash=" + Hash)["files"][1];
                    _files = files.Select((x, i) => new TorrentFile(_client, Hash, i, (JArray)x)).ToList();
                }
                return _files;
            }
        }

        /// <summary>
        /// The trackers come as one text, one address a line, with empty lines between.
        /// </summary>
        public IEnumerable<Tracker> Trackers
        {
            get
            {
                return ((string)props["trackers"] ?? string.Empty)
                    .Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => new Tracker(x))
                    .ToList();
            }
        }

        public OptionValue UseDistributedHashTable
        {
            get { return (OptionValue)(int)props["dht"]; }
            set { setProp("dht", (long)value); }
        }

        public OptionValue UsePeerExchange
        {
            get { return (OptionValue)(int)props["pex"]; }
            set { setProp("pex", (long)value); }
        }

        public OptionValue InitialSeeding
        {
            get { return (OptionValue)(int)props["superseed"]; }
            set { setProp("superseed", (long)value); }
        }

        public OptionValue OverrideQueueing
        {
            get { return (OptionValue)(int)props["seed_override"]; }
            set { setProp("seed_override", (long)value); }
        }

        public long MaximumUploadBytesPerSecond
        {
            get { return (long)props["ulrate"]; }
            set { setProp("ulrate", value); }
        }

        public long MaximumDownloadBytesPerSecond
        {
            get { return (long)props["dlrate"]; }
            set { setProp("dlrate", value); }
        }

        /// <summary>
        /// The server keeps the ratio per mille.
        /// </summary>
        public decimal MaximumSeedRatio
        {
            get { return (long)props["seed_ratio"] / 1000m; }
            set { setProp("seed_ratio", (long)(value * 1000)); }
        }

        public TimeSpan MaximumSeedTime
        {
            get { return TimeSpan.FromSeconds((long)props["seed_time"]); }
            set { setProp("seed_time", (long)value.TotalSeconds); }
        }

        public int UploadSlots
        {
            get { return (int)props["ulslots"]; }
            set { setProp("ulslots", value); }
        }

        private JObject props
        {
            get
            {
                if (_props == null)
                    _props = (JObject)_client.Request("action=getprops&hash=" + Hash)["props"][0];
                return _props;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sends a property only when it differs from the one the server holds.
        /// </summary>
        private void setProp(string key, long value)
        {
            if ((long)props[key] == value)
                return;
            props[key] = value;
            _client.Send("action=setprops&hash=" + Hash + "&s=" + key + "&v=" + value);
        }

        /// <summary>
        /// Error, checking and paused come first; then started, queued or stopped, each split by
        /// whether the download is complete.
        /// </summary>
        private static TorrentSimpleStatus toSimpleStatus(int status, int progress)
        {
            bool complete = progress >= 1000;
            if ((status & ERROR) != 0)
                return TorrentSimpleStatus.Error;
            if ((status & CHECKING) != 0)
                return TorrentSimpleStatus.Checking;
            if ((status & PAUSED) != 0)
                return TorrentSimpleStatus.Paused;
            if ((status & STARTED) != 0)
                return complete ? TorrentSimpleStatus.Seeding : TorrentSimpleStatus.Downloading;
            if ((status & QUEUED) != 0)
                return complete ? TorrentSimpleStatus.QueuedSeed : TorrentSimpleStatus.Queued;
            if (status != 0)
                return complete ? TorrentSimpleStatus.Finished : TorrentSimpleStatus.StoppedDownloading;
            return TorrentSimpleStatus.Unknown;
        }

        #endregion
    }

    /// <summary>
    /// One file of a torrent; setting its priority sends it to the server.
    /// </summary>
    public class TorrentFile
    {
        private readonly UTorrentWebClient _client;
        private readonly string _hash;
        private readonly int _index;
        private FilePriority _priority;

        /// <summary>
        /// Reads one row of the file list: NAME, SIZE, DOWNLOADED, PRIORITY.
        /// </summary>
        internal TorrentFile(UTorrentWebClient client, string hash, int index, JArray row)
        {
            _client = client;
            _hash = hash;
            _index = index;
            Name = (string)row[0];
            SizeTotalFormatted = Utilities.FormatFileSize((long)row[1], true, "B");
            SizeDownloadedFormatted = Utilities.FormatFileSize((long)row[2], true, "B");
            _priority = (FilePriority)(int)row[3];
        }

        public string Name { get; private set; }

        public string SizeTotalFormatted { get; private set; }

        public string SizeDownloadedFormatted { get; private set; }

        public FilePriority Priority
        {
            get { return _priority; }
            set
            {
                if (_priority == value)
                    return;
                _priority = value;
                _client.Send("action=setprio&hash=" + _hash + "&p=" + (int)value + "&f=" + _index);
            }
        }
    }

    /// <summary>
    /// One tracker of a torrent.
    /// </summary>
    public class Tracker
    {
        internal Tracker(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }

    /// <summary>
    /// The torrents of one load of the list.
    /// </summary>
    public class TorrentCollection : ReadOnlyCollection<Torrent>
    {
        internal TorrentCollection(IList<Torrent> torrents)
            : base(torrents)
        {
        }
    }

    /// <summary>
    /// Names the torrent that an event is about.
    /// </summary>
    public class TorrentEventArgs : EventArgs
    {
        internal TorrentEventArgs(Torrent torrent)
        {
            Torrent = torrent;
        }

        public Torrent Torrent { get; private set; }
    }

    public delegate void TorrentEventHandler(object sender, TorrentEventArgs e);
}
