/*
 * Snapshot of one torrent from the client: hash, name, download folder and file names.
 */
namespace SZipHandler.Entities
{
    public class TorrentFilesHelper
    {
        public string Hash { get; set; }
        public string Name { get; set; }
        public string Folder { get; set; }
        public string[] Files { get; set; }
    }
}
