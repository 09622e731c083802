/*
 * Wraps a Torrent so its options can be edited. The constructor copies the status values once and
 * sets the editable options through their setters, which pass each change to setHasChanges. The
 * upload and download limits are held internally times 1000 and read back at the torrent's own
 * scale. SaveChanges writes the edited options back to the same Torrent when HasChanges is set,
 * then lets each TorrentFileDecorator in Files save its own priority. Trackers are copied into a
 * list but never written back.
 */
using System.Collections.Generic;
using Cleverscape.UTorrentClient.WebClient;

namespace uTorrentNetClient.ModelDesign.Helper
{
    public class TorrentDecorator : Base
    {
        #region Private felder

        private OptionValue _dht;
        private OptionValue _pex;
        /// <summary>
        /// Holds the property value times 1000; the public property divides by 1000 again.
        /// </summary>
        private long _maximumUploadBytesPerSecond;
        private long _maximumDownloadBytesPerSecond;
        private System.TimeSpan _maximumSeedTime;
        private decimal _maximumSeedRatio;
        private int _uploadSlots;
        private OptionValue _initialSeeding;
        private OptionValue _overrideQueueing;
        private List<TorrentFileDecorator> _files;
        private List<Tracker> _trackers;

        #endregion

        #region ctor

        /// <summary>
        /// Editable values are assigned through their setters, so each one calls setHasChanges and
        /// SetNotifyPropertyChanged during construction.
        /// </summary>
        public TorrentDecorator(Torrent torrent)
        {
            #region Torrent Uebernahme

            // Kept so that SaveChanges writes edits back to this same Torrent object.
            Torrent = torrent;
            Hash = torrent.Hash;
            SimpleStatus = torrent.SimpleStatus;
            Name = torrent.Name;
            QueueOrder = torrent.QueueOrder;
            SizeTotalBytes = torrent.SizeTotalBytes;
            SizeDownloadedBytes = torrent.SizeDownloadedBytes;
            SizeRemainingBytes = torrent.SizeRemainingBytes;
            ProgressPercent = torrent.ProgressPercent;
            Seeds = torrent.Seeds;
            Peers = torrent.Peers;
            SeedsPeersRatio = torrent.SeedsPeersRatio;
            SpeedDownloadBytes = torrent.SpeedDownloadBytes;
            SpeedUploadBytes = torrent.SpeedUploadBytes;
            TimeEstimate = torrent.TimeEstimate;
            SizeUploadedBytes = torrent.SizeUploadedBytes;
            SeedRatio = torrent.SeedRatio;
            Availability = torrent.Availability;
            Label = torrent.Label;
            DHT = torrent.UseDistributedHashTable;
            PEX = torrent.UsePeerExchange;
            // The setter multiplies by 1000 and the getter divides, so a torrent limit of 50 is
            // stored as 50000 and read back as 50.
            MaximumUploadBytesPerSecond = torrent.MaximumUploadBytesPerSecond;
            MaximumDownloadBytesPerSecond = torrent.MaximumDownloadBytesPerSecond;
            MaximumSeedRatio = torrent.MaximumSeedRatio;
            MaximumSeedTime = torrent.MaximumSeedTime;
            UploadSlots = torrent.UploadSlots;
            InitialSeeding = torrent.InitialSeeding;
            OverrideQueueing = torrent.OverrideQueueing;


            #endregion
            #region Dateien Uebernehmen

            // Each file gets its own decorator with its own change state, which SaveChanges checks
            // separately.
            Files = new List<TorrentFileDecorator>();
            foreach (var file in torrent.Files)
                Files.Add(new TorrentFileDecorator(file));

            #endregion
            #region Tracker Uebernehmen

            // A new list filled from torrent.Trackers; nothing in this class writes trackers back
            // to the torrent.
            Trackers = new List<Tracker>();
            foreach (var tracker in torrent.Trackers)
                Trackers.Add(tracker);


            #endregion

            // Runs last, after every editable setter above has already called setHasChanges with
            // the initial values.
            ResetChanges();
        }

        #endregion

        /// <summary>
        /// The wrapped torrent; within this class only SaveChanges writes to it.
        /// </summary>
        public Torrent Torrent { get; private set; }

        #region Felder die der User nicht verändern kann

        /// <summary>
        /// These values are assigned once in the constructor, and nothing in this class refreshes
        /// them from Torrent. Hash is the only one with a public setter.
        /// </summary>
        public string Hash { get; set; }
        public TorrentSimpleStatus SimpleStatus { get; private set; }
        public string Name { get; private set; }
        public int QueueOrder { get; private set; }
        public long SizeTotalBytes { get; private set; }
        public long SizeDownloadedBytes { get; private set; }
        public long SizeRemainingBytes { get; private set; }
        public decimal ProgressPercent { get; private set; }
        public string Seeds { get; private set; }
        public string Peers { get; private set; }
        public decimal SeedsPeersRatio { get; private set; }
        public long SpeedDownloadBytes { get; private set; }
        public long SpeedUploadBytes { get; private set; }
        public System.TimeSpan TimeEstimate { get; private set; }
        public long SizeUploadedBytes { get; private set; }
        public decimal SeedRatio { get; private set; }
        public decimal Availability { get; private set; }
        public string Label { get; private set; }

        #endregion

        #region Felder für Benutzeränderung

        /// <summary>
        /// Each editable setter passes the old and new value to setHasChanges before storing the
        /// new one, then raises a change notification with the property name.
        /// </summary>
        public OptionValue DHT
        {
            get { return _dht; }
            set
            {
                setHasChanges(_dht, value);
                _dht = value;
                SetNotifyPropertyChanged("DHT");
            }
        }

        public OptionValue PEX
        {
            get { return _pex; }
            set
            {
                setHasChanges(_pex, value);
                _pex = value;
                SetNotifyPropertyChanged("PEX");
            }
        }

        public long MaximumUploadBytesPerSecond
        {
            get
            {
                // Zero stays zero; any other value is divided by 1000 with truncation, which gives
                // back exactly the value the setter was given.
                if (_maximumUploadBytesPerSecond == 0)
                {
                    return 0;
                }
                return _maximumUploadBytesPerSecond/1000;
            }
            set
            {
                // setHasChanges receives the stored, already scaled value and value*1000, so both
                // sides are in the same units.
                setHasChanges(_maximumUploadBytesPerSecond, value*1000);
                _maximumUploadBytesPerSecond = value*1000;
                SetNotifyPropertyChanged("MaximumUploadBytesPerSecond");
            }
        }

        public long MaximumDownloadBytesPerSecond
        {
            get
            {
                if(_maximumDownloadBytesPerSecond == 0)
                {
                    return 0;
                }
                return _maximumDownloadBytesPerSecond/1000;
            }
            set
            {
                setHasChanges(_maximumDownloadBytesPerSecond, value*1000);
                _maximumDownloadBytesPerSecond = value*1000;
                SetNotifyPropertyChanged("MaximumDownloadBytesPerSecond");
            }
        }

        public System.TimeSpan MaximumSeedTime
        {
            get { return _maximumSeedTime; }
            set
            {
                setHasChanges(_maximumSeedTime, value);
                _maximumSeedTime = value;
                SetNotifyPropertyChanged("MaximumSeedTime");
            }
        }

        public decimal MaximumSeedRatio
        {
            get { return _maximumSeedRatio; }
            set
            {
                setHasChanges(_maximumSeedRatio, value);
                _maximumSeedRatio = value;
                SetNotifyPropertyChanged("MaximumSeedRatio");
            }
        }

        public int UploadSlots
        {
            get { return _uploadSlots; }
            set
            {
                setHasChanges(_uploadSlots, value);
                _uploadSlots = value;
                SetNotifyPropertyChanged("UploadSlots");
            }
        }

        public OptionValue InitialSeeding
        {
            get { return _initialSeeding; }
            set
            {
                setHasChanges(_initialSeeding, value);
                _initialSeeding = value;
                SetNotifyPropertyChanged("InitialSeeding");
            }
        }

        public OptionValue OverrideQueueing
        {
            get { return _overrideQueueing; }
            set
            {
                setHasChanges(_overrideQueueing, value);
                _overrideQueueing = value;
                SetNotifyPropertyChanged("OverrideQueueing");
            }
        }

        /// <summary>
        /// The Files and Trackers setters skip setHasChanges, so replacing a list does not count as
        /// a change.
        /// </summary>
        public List<TorrentFileDecorator> Files
        {
            get { return _files; }
            set
            {
                _files = value;
                SetNotifyPropertyChanged("Files");
            }
        }

        public List<Tracker> Trackers
        {
            get { return _trackers; }
            set 
            { 
                _trackers = value;
                SetNotifyPropertyChanged("Trackers");
            }
        }

        #endregion

        /// <summary>
        /// Writes the nine editable options back to Torrent only when HasChanges is set, then saves
        /// each file decorator that reports its own changes. File priorities are therefore saved
        /// even when the torrent options are unchanged.
        /// </summary>
        public void SaveChanges()
        {
            if (HasChanges)
            {
                Torrent.UseDistributedHashTable = DHT;
                Torrent.UsePeerExchange = PEX;
                // Passes the property value, i.e. the stored value divided by 1000, which is the
                // scale the constructor read from the torrent.
                Torrent.MaximumUploadBytesPerSecond = MaximumUploadBytesPerSecond;
                Torrent.MaximumDownloadBytesPerSecond = MaximumDownloadBytesPerSecond;
                Torrent.MaximumSeedRatio = MaximumSeedRatio;
                Torrent.MaximumSeedTime = MaximumSeedTime;
                Torrent.UploadSlots = UploadSlots;
                Torrent.InitialSeeding = InitialSeeding;
                Torrent.OverrideQueueing = OverrideQueueing;
                // Called after all the writes, so if a write to Torrent throws, ResetChanges is
                // not reached.
                ResetChanges();
            }

            foreach (var file in Files)
            {
                if(file.HasChanges)
                    file.SaveChanges();
            }
            
        }
    }
}
