// This file is part of a stand-in for the uTorrent program's Web UI, written for this project's tests
// and README; it is not the real uTorrent program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UTorrentStandIn
{
    /// <summary>
    /// A torrent the stand-in holds: what its .torrent file says, plus its state and props.
    /// </summary>
    public class StandInTorrent
    {
        #region Constants

        /// <summary>STATUS bit: started.</summary>
        public const int StatusStarted = 1;
        /// <summary>STATUS bit: checked.</summary>
        public const int StatusChecked = 8;
        /// <summary>STATUS bit: paused.</summary>
        public const int StatusPaused = 32;
        /// <summary>STATUS bit: loaded.</summary>
        public const int StatusLoaded = 128;

        /// <summary>The props of getprops/setprops besides hash and trackers, in answer order.</summary>
        public static readonly string[] PropNames =
            { "ulrate", "dlrate", "superseed", "dht", "pex", "seed_override", "seed_ratio", "seed_time", "ulslots" };

        #endregion

        #region Properties

        /// <summary>SHA-1 of the bencoded info dictionary, 40 upper-case hex digits.</summary>
        public string Hash { get; private set; }

        /// <summary>info.name.</summary>
        public string Name { get; private set; }

        /// <summary>True when the .torrent has info.files (its files lie in a folder named <see cref="Name"/>).</summary>
        public bool IsMultiFile { get; private set; }

        /// <summary>The torrent's files in .torrent order.</summary>
        public List<StandInFile> Files { get; } = new List<StandInFile>();

        /// <summary>Trackers as getprops sends them: "url\r\n\r\nurl\r\n", empty when none.</summary>
        public string Trackers { get; set; } = "";

        /// <summary>The STATUS bit set.</summary>
        public int Status { get; set; } = StatusStarted | StatusChecked | StatusLoaded;

        /// <summary>Integer props by name (see <see cref="PropNames"/>): dht and pex 1, the rest 0.</summary>
        public Dictionary<string, long> Props { get; } = PropNames.ToDictionary(n => n, n => n == "dht" || n == "pex" ? 1L : 0L);

        /// <summary>Total declared size of the files.</summary>
        public long Size => Files.Sum(f => f.Length);

        #endregion

        #region Methods

        /// <summary>
        /// Reads a .torrent file's bytes; throws <see cref="FormatException"/> when they are not a usable torrent.
        /// </summary>
        public static StandInTorrent Parse(byte[] data)
        {
            BencodeReader reader = new BencodeReader(data);
            Dictionary<string, object> root = reader.ReadDocument() as Dictionary<string, object>;
            Dictionary<string, object> info = root != null && root.ContainsKey("info") ? root["info"] as Dictionary<string, object> : null;
            if (info == null)
                throw new FormatException("The torrent has no info dictionary.");

            StandInTorrent torrent = new StandInTorrent();
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(data, reader.InfoStart, reader.InfoLength);
                torrent.Hash = string.Concat(hash.Select(b => b.ToString("X2")));
            }
            torrent.Name = text(info, "name");
            if (info.ContainsKey("files"))
            {
                torrent.IsMultiFile = true;
                foreach (object item in (info["files"] as List<object>) ?? throw new FormatException("info.files is not a list."))
                {
                    Dictionary<string, object> file = item as Dictionary<string, object> ?? throw new FormatException("A file is not a dictionary.");
                    List<object> path = (file.ContainsKey("path") ? file["path"] : null) as List<object>;
                    if (path == null || path.Count == 0)
                        throw new FormatException("A file has no path.");
                    string[] parts = path.OfType<byte[]>().Select(b => Encoding.UTF8.GetString(b)).ToArray();
                    torrent.Files.Add(new StandInFile(parts, number(file, "length")));
                }
            }
            else
            {
                torrent.Files.Add(new StandInFile(new[] { torrent.Name }, number(info, "length")));
            }

            List<string> trackers = new List<string>();
            if (root.ContainsKey("announce") && root["announce"] is byte[] announce)
                trackers.Add(Encoding.UTF8.GetString(announce));
            if (root.ContainsKey("announce-list") && root["announce-list"] is List<object> tiers)
                foreach (List<object> tier in tiers.OfType<List<object>>())
                    trackers.AddRange(tier.OfType<byte[]>().Select(u => Encoding.UTF8.GetString(u)));
            trackers = trackers.Where(u => u.Length > 0).Distinct().ToList();
            torrent.Trackers = trackers.Count == 0 ? "" : string.Join("\r\n\r\n", trackers) + "\r\n";
            return torrent;
        }

        /// <summary>
        /// Where the file lies on disk: directly in the download folder for a single-file torrent, else
        /// in the folder named after the torrent.
        /// </summary>
        public string GetFilePath(string downloadFolder, StandInFile file)
        {
            return IsMultiFile
                ? Path.Combine(Path.Combine(downloadFolder, Name), Path.Combine(file.Parts))
                : Path.Combine(downloadFolder, Name);
        }

        /// <summary>
        /// Bytes of the file counted as downloaded: its length on disk, at most its declared length.
        /// </summary>
        public long GetDownloaded(string downloadFolder, StandInFile file)
        {
            FileInfo onDisk = new FileInfo(GetFilePath(downloadFolder, file));
            return onDisk.Exists ? Math.Min(onDisk.Length, file.Length) : 0;
        }

        private static string text(Dictionary<string, object> dictionary, string key)
        {
            return dictionary.ContainsKey(key) && dictionary[key] is byte[] b ? Encoding.UTF8.GetString(b) : null;
        }

        private static long number(Dictionary<string, object> dictionary, string key)
        {
            if (dictionary.ContainsKey(key) && dictionary[key] is long value && value >= 0)
                return value;
            throw new FormatException("Missing or bad " + key + ".");
        }

        #endregion
    }

    /// <summary>
    /// One file of a <see cref="StandInTorrent"/>.
    /// </summary>
    public class StandInFile
    {
        #region Constructor

        /// <summary>
        /// Makes a file from its path parts inside the torrent and its declared length.
        /// </summary>
        public StandInFile(string[] parts, long length)
        {
            Parts = parts;
            Length = length;
        }

        #endregion

        #region Properties

        /// <summary>Path parts inside the torrent.</summary>
        public string[] Parts { get; }

        /// <summary>Path inside the torrent, parts joined with '/'.</summary>
        public string Name => string.Join("/", Parts);

        /// <summary>Declared length in bytes.</summary>
        public long Length { get; }

        /// <summary>0 skip, 1 low, 2 normal, 3 high.</summary>
        public int Priority { get; set; } = 2;

        #endregion
    }
}
