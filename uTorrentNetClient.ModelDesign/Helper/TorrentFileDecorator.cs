/*
 * Wraps one TorrentFile for editing. It copies the name and the formatted sizes once, passes each
 * Priority change to setHasChanges, and writes Priority back to the wrapped file in SaveChanges.
 * TorrentDecorator builds one per file and calls SaveChanges on each that reports HasChanges.
 */
using Cleverscape.UTorrentClient.WebClient;

namespace uTorrentNetClient.ModelDesign.Helper
{
    public class TorrentFileDecorator : Base
    {
        private TorrentFile torrentFile;
        private FilePriority _priority;

        public TorrentFileDecorator(TorrentFile file)
        {
            torrentFile = file;
            Name = file.Name;
            TotalFileSize = file.SizeTotalFormatted;
            TotalFileSizeDownloaded = file.SizeDownloadedFormatted;
            Priority = file.Priority;
            // Runs after the Priority setter above has already called setHasChanges with the
            // initial value.
            ResetChanges();
        }

        public string Name { get; private set; }

        public string TotalFileSize { get; private set; }

        public string TotalFileSizeDownloaded { get; private set; }

        public FilePriority Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                setHasChanges(_priority, value);
                _priority = value;
                SetNotifyPropertyChanged("Priority");
            }
        }

        public void SaveChanges()
        {
            // Writes without checking HasChanges; that check is left to the caller.
            torrentFile.Priority = Priority;
            ResetChanges();
        }
    }
}
