using uTorrentNetClient.ModelDesign.Contracts;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Events;
using uTorrentNetClient.ModelDesign.Helper;
using Cleverscape.UTorrentClient.WebClient;

namespace uTorrentNetClient.ModelDesign.TorrentProperties.Model
{
    /// <summary>
    /// Modelklasse für die Eigenschaften eines Torrents
    /// </summary>
    public class PropertiesModel : Base, IPropertiesModel
    {
        /// <summary>
        /// Referenz auf den EventAggregator
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The model sets itself as the view's data context, so the view binds to it with no
        /// further wiring.
        /// </summary>
        public PropertiesModel(IPropertiesView view, IEventAggregator eventAggregator)
        {
            this._eventAggregator = eventAggregator;

            this.View = view;
            // This must happen before the commands below are created, because the view binds to
            // this model's members.
            this.View.DataContext = this;

            this.OkCommand = new DelegateCommand<object>(okCommandExecute);
            this.CancelCommand = new DelegateCommand<object>(cancelCommandExecute);
            // All four priority commands act on SelectedFile; if no file is selected, they do
            // nothing.
            this.SetFileNoDownloadCommand = new DelegateCommand<object>(fileNoDownloadCommandExecute);
            this.SetFileNormalCommand = new DelegateCommand<object>(fileNormalCommandExecute);
            this.SetFileHighCommand = new DelegateCommand<object>(fileHighCommandExecute);
            this.SetFileLowCommand = new DelegateCommand<object>(fileLowCommandExecute);
        }

        /// <summary>
        /// setzt die Priorität dieser Datei auf Niedrig
        /// </summary>
        /// <param name="obj"></param>
        private void fileLowCommandExecute(object obj)
        {
            // Only the in-memory priority changes here; nothing is sent until OkCommand calls
            // SaveChanges.
            if (this.SelectedFile != null)
                this.SelectedFile.Priority = FilePriority.Low;
        }

        /// <summary>
        /// setzt die Priorität dieser Datei auf Hoch
        /// </summary>
        /// <param name="obj"></param>
        private void fileHighCommandExecute(object obj)
        {
            if (this.SelectedFile != null)
                this.SelectedFile.Priority = FilePriority.High;
        }

        /// <summary>
        /// setzt die Priorität dieser Datei auf Normal
        /// </summary>
        /// <param name="obj"></param>
        private void fileNormalCommandExecute(object obj)
        {
            if (this.SelectedFile != null)
                this.SelectedFile.Priority = FilePriority.Normal;
        }

        /// <summary>
        /// setzt die Priorität dieser Datei auf NoDownload
        /// </summary>
        /// <param name="obj"></param>
        private void fileNoDownloadCommandExecute(object obj)
        {
            if (this.SelectedFile != null)
                this.SelectedFile.Priority = FilePriority.NoDownload;
        }

        /// <summary>
        /// schließt das Fenster
        /// </summary>
        /// <param name="obj"></param>
        private void cancelCommandExecute(object obj)
        {
            // Publishing false tells subscribers the window closed without saving; priority
            // changes stay on the objects but are never saved.
            this._eventAggregator.GetEvent<Events.ClosePropertiesEvent>().Publish(false);
        }

        /// <summary>
        /// schließt das Fenster und speichert die Einstellungen
        /// </summary>
        /// <param name="obj"></param>
        private void okCommandExecute(object obj)
        {
            // Changes must be saved before the close event is published, so subscribers see the
            // stored state; publishing true marks a save.
            this.Torrent.SaveChanges();
            this._eventAggregator.GetEvent<Events.ClosePropertiesEvent>().Publish(true);
        }

        #region Properties

        /// <summary>
        /// The view passed in at construction; replacing it later does not reset its data context.
        /// </summary>
        public IPropertiesView View { get; set; }

        /// <summary>
        /// gibt die Referenz auf den Torrent zurück
        /// </summary>
        public TorrentDecorator Torrent { get; set; }

        private TorrentFileDecorator _selectedFile;
        /// <summary>
        /// Aktuell ausgewählte Datei
        /// </summary>
        public TorrentFileDecorator SelectedFile
        {
            get { return _selectedFile; }
            set { _selectedFile = value; 
            SetNotifyPropertyChanged("SelectedFile");
            }
        }

        /// <summary>
        /// Befehl um die Einstellungen zu setzen
        /// </summary>
        public DelegateCommand<object> OkCommand { get; set; }

        /// <summary>
        /// Befehl um das Fenster zu schließen
        /// </summary>
        public DelegateCommand<object> CancelCommand { get; set; }

        /// <summary>
        /// Setzt die Priorität einer Datei auf 0
        /// </summary>
        public DelegateCommand<object> SetFileNoDownloadCommand { get; set; }

        /// <summary>
        /// Setzt die Priorität einer Datei auf Normal
        /// </summary>
        public DelegateCommand<object> SetFileNormalCommand { get; set; }

        /// <summary>
        /// Setzt die Priorität einer Datei auf Hoch
        /// </summary>
        public DelegateCommand<object> SetFileHighCommand { get; set; }

        /// <summary>
        /// Setzt die Priorität einer Datei auf Niedrig
        /// </summary>
        public DelegateCommand<object> SetFileLowCommand { get; set; }

        #endregion

    }
}
