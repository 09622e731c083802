// Stand-in for the uTorrent Web UI client library that the project was built against: only the
// members that the project calls, written for this project. See README.md.
namespace Cleverscape.UTorrentClient.WebClient
{
    /// <summary>
    /// The state of a torrent, worked out from its status bits and its progress. Names that the
    /// project's parts use for one and the same state share one value.
    /// </summary>
    public enum TorrentSimpleStatus
    {
        Unknown,
        None = Unknown,
        Error,
        Checking,
        Paused,
        Downloading,
        Active = Downloading,
        Seeding,
        Queued,
        Pending = Queued,
        QueuedSeed,
        StoppedDownloading,
        InActiveIncomplete = StoppedDownloading,
        Finished,
        ErrorDownloading,
        ErrorSeeding,
        DownloadingStopping,
        StoppedSeeding,
        SeedingStopping
    }

    /// <summary>
    /// A torrent option as the server sends it: -1 not allowed, 0 off, 1 on.
    /// </summary>
    public enum OptionValue
    {
        Omit = -1,
        Off = 0,
        On = 1
    }

    /// <summary>
    /// The priority of one file of a torrent, as the server numbers it.
    /// </summary>
    public enum FilePriority
    {
        Skip = 0,
        Skipped = Skip,
        NoDownload = Skip,
        Low = 1,
        Normal = 2,
        High = 3
    }

    /// <summary>
    /// The type of a server setting, as the server numbers it.
    /// </summary>
    public enum SettingType
    {
        Integer = 0,
        Boolean = 1,
        String = 2
    }
}
