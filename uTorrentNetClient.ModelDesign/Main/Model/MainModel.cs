/*
 * Acts as the view model for the main window of a remote torrent client. It connects to a server
 * through UTorrentWebClient, mirrors the server's torrents (filtered by the selected group) into
 * Torrents, and exposes commands to start, stop, pause and remove torrents, set file priorities
 * and open dialogs. connect, refresh and disconnect marshal onto the dispatcher captured at
 * construction, because the reconnect timer calls them from another thread. Each server event
 * triggers a refresh that rebuilds the list and reselects the last torrent by hash. Any failure
 * disconnects and starts a timer that retries connect until it succeeds. Dialog controllers come
 * from the Unity container and are closed through aggregated events, which may also carry new
 * settings that are saved and trigger a reconnect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.ComponentModel;
using uTorrentNetClient.ModelDesign.Contracts;
using Microsoft.Practices.Composite.Events;
using Cleverscape.UTorrentClient.WebClient;
using System.Windows.Threading;
using System.Windows;
using System.Collections.ObjectModel;
using uTorrentNetClient.ModelDesign.Helper;
using uTorrentNetClient.ModelDesign.Events;
using Unity;
using Microsoft.Win32;
using System.IO;
using System.Threading;
using uTorrentNetClient.ModelDesign.ConfigurationHandling;
using uTorrentNetClient.ModelDesign.FileHandling;

namespace uTorrentNetClient.ModelDesign.Main.Model
{
    public class MainModel : Base, IMainModel, INotifyPropertyChanged
    {
        #region Felder

        private readonly IUnityContainer _container;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Shown or closed after every settings load and save, according to
        /// AppSetting.ShowNotifyWindow.
        /// </summary>
        private readonly INotifyWindowView _notifyWindowView;

        /// <summary>
        /// Null while disconnected; every server action checks it first, and a non-null value is
        /// what refresh uses to tell connected from disconnected.
        /// </summary>
        private UTorrentWebClient _webClient;
        /// <summary>
        /// The GUI thread's dispatcher; connect, refresh and disconnect compare against its thread
        /// and re-invoke themselves on it when called from elsewhere.
        /// </summary>
        private Dispatcher _guiDispatcher;
        /// <summary>
        /// Unfiltered snapshot of every server torrent from the last refresh, kept so calcTotalInfo
        /// can count all torrents regardless of the selected group.
        /// </summary>
        private List<Torrent> _allTorrents;
        /// <summary>
        /// Hash of the last selected or last added torrent; it survives list rebuilds so refresh
        /// can reselect the same torrent in the new collection.
        /// </summary>
        private string _selectedHash = string.Empty;
        /// <summary>
        /// Set just before this client asks the server to add a torrent, so the following
        /// TorrentAdded event knows the torrent came from here and may open the properties dialog.
        /// </summary>
        private bool _addNewFile = false;
        /// <summary>
        /// Reconnect timer; it exists only between a disconnect and the next successful connect,
        /// which disposes it.
        /// </summary>
        private Timer _disconnectedTimer = null;
        /// <summary>
        /// True while the properties dialog shows a torrent that was just added and held stopped;
        /// cancelling that dialog removes the torrent again.
        /// </summary>
        private bool isNewTorrent = false;
        /// <summary>
        /// The torrent that the open properties dialog shows; closeProperties starts or removes
        /// this one, whatever row is selected by then.
        /// </summary>
        private TorrentDecorator _propertiesTorrent;
        /// <summary>
        /// Re-entrancy guard: while true, refresh skips rebuilding the list, and connect and the
        /// server event handlers skip calling refresh at all.
        /// </summary>
        private bool updating = false;

        /// <summary>
        /// Each controller field is non-null only while its dialog is open, which keeps at most one
        /// settings, properties and edit-settings dialog at a time.
        /// </summary>
        private ISettingsController _settingsController;
        private IPropertiesController _propertiesController;
        private IEditSettingsController _editSettingsController;

        #endregion

        #region Ctor

        public MainModel(IMainView view, IUnityContainer container, IEventAggregator eventAggregator, INotifyWindowView notifyWindowView)
        {
            _container = container;
            _eventAggregator = eventAggregator;
            _notifyWindowView = notifyWindowView;


            View = view;
            // The view binds directly to this model's properties and commands.
            View.DataContext = this;

            // Must run on the GUI thread: whichever thread constructs the model becomes the target
            // of all later dispatcher marshalling.
            _guiDispatcher = Dispatcher.CurrentDispatcher;

            // Created before the try block so the catch below can log start-up errors into it.
            Protokoll = new ObservableCollection<ProtokollHelper>();

            OpenTorrentFileCommand = new DelegateCommand<object>(openTorrentFileCommandExecute);
            StartCommand = new DelegateCommand<object>(startCommandExecute);
            PauseCommand = new DelegateCommand<object>(pauseCommandExecute);
            StopCommand = new DelegateCommand<object>(stopCommandExecute);
            RemoveCommand = new DelegateCommand<object>(removeCommandExecute);
            SettingsCommand = new DelegateCommand<object>(settingsCommandExecute);
            PropertiesCommand = new DelegateCommand<object>(propertiesCommandExecute);

            SetFileNoDownloadCommand = new DelegateCommand<object>(fileNoDownloadCommandExecute);
            SetFileNormalCommand = new DelegateCommand<object>(fileNormalCommandExecute);
            SetFileHighCommand = new DelegateCommand<object>(fileHighCommandExecute);
            SetFileLowCommand = new DelegateCommand<object>(fileLowCommandExecute);

            RefreshCommand = new DelegateCommand<object>(refreshCommandExecute);
            ClearProtokollCommand = new DelegateCommand<object>(clearProtokollCommandExecute);

            // The dialogs' close events are routed back here, and the handlers decide what
            // follows, such as saving settings or starting or removing a torrent.
            _eventAggregator.GetEvent<CloseSettingsEvent>().Subscribe(closeSettings);
            _eventAggregator.GetEvent<ClosePropertiesEvent>().Subscribe(closeProperties);
            _eventAggregator.GetEvent<CloseEditSettingsEvent>().Subscribe(closeEditSettings);

            try
            {
                // Order matters. setGroups sets SelectedGroup, whose refresh finds no client and
                // calls connect; that does nothing yet because AppSetting is still null.
                // loadSettings then supplies AppSetting, so the connect that follows can build the
                // client, and refresh can rely on SelectedGroup being set.
                setGroups();
                loadSettings();
                connect();
            }
            catch (Exception ex)
            {
                Protokoll.Add(new ProtokollHelper(ProtokollHelperType.ERROR, ex.Message));
            }
        }

        #endregion

        #region OnClosingSettings

        /// <summary>
        /// Does nothing unless a properties dialog is open. With add true, it starts the torrent
        /// the dialog showed and refreshes, whether or not the torrent was new. With add false,
        /// only a freshly added torrent is removed; an existing one is left untouched.
        /// </summary>
        private void closeProperties(bool add)
        {
            if (_propertiesController != null)
            {
                _propertiesController.ClosePropertiesCommand.Execute(null);
                _propertiesController = null;
                if (add)
                {
                    isNewTorrent = false;
                    startTorrent(_propertiesTorrent);
                    refresh();
                }
                else
                {
                    if (isNewTorrent)
                    {
                        isNewTorrent = false;
                        // Passing false skips the confirmation box, and that path removes the
                        // torrent together with its downloaded data.
                        removeTorrent(_propertiesTorrent, false);
                    }
                }
            }
        }

        #endregion

        #region Properties

        public IMainView View { get; set; }

        public ObservableCollection<TorrentDecorator> Torrents
        {
            get
            {
                return _torrents;
            }
            set
            {
                _torrents = value;
                SetNotifyPropertyChanged("Torrents");
            }
        }
        private ObservableCollection<TorrentDecorator> _torrents;

        public ObservableCollection<TorrentGroup> Groups
        {
            get
            {
                return _groups;
            }
            set
            {
                _groups = value;
                SetNotifyPropertyChanged("Groups");
            }
        }
        private ObservableCollection<TorrentGroup> _groups;

        public AppSetting AppSetting
        {
            get
            {
                return _appSetting;
            }
            set
            {
                _appSetting = value;
                SetNotifyPropertyChanged("AppSetting");
            }
        }
        private AppSetting _appSetting;

        public TorrentDecorator SelectedTorrent
        {
            get
            {
                return _selectedTorrent;
            }
            set
            {
                // Setting null keeps the old _selectedHash, so a torrent that drops out of the
                // filtered list is reselected once it appears again.
                _selectedTorrent = value;
                if (_selectedTorrent != null)
                {
                    _selectedHash = _selectedTorrent.Hash;
                }
                SetNotifyPropertyChanged("SelectedTorrent");
            }
        }
        private TorrentDecorator _selectedTorrent;

        public ObservableCollection<ProtokollHelper> Protokoll
        {
            get
            {
                return _protokoll;
            }
            set
            {
                _protokoll = value;
                SetNotifyPropertyChanged("Protokoll");
            }
        }
        private ObservableCollection<ProtokollHelper> _protokoll;

        public TorrentGroup SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }
            set
            {
                _selectedGroup = value;
                SetNotifyPropertyChanged("SelectedGroup");
                // Changing the group rebuilds Torrents with the new group's state filter straight
                // away.
                refresh();
            }
        }
        private TorrentGroup _selectedGroup;

        public TorrentFileDecorator SelectedFile
        {
            get
            {
                return _selectedFile;
            }
            set
            {
                _selectedFile = value;
                SetNotifyPropertyChanged("SelectedFile");
            }
        }
        private TorrentFileDecorator _selectedFile;

        /// <summary>
        /// Set to true only after connect's first refresh succeeds, and set to false by disconnect;
        /// refresh waits for it before handing start-up files to the server.
        /// </summary>
        public bool Connected
        {
            get
            {
                return _connected;
            }
            set
            {
                _connected = value;
                SetNotifyPropertyChanged("Connected");
            }
        }
        private bool _connected;

        /// <summary>
        /// Built by calcTotalInfo in the form "Torrents: act/all | Down: x | Up: y".
        /// </summary>
        public string TotalInfo
        {
            get
            {
                return _totalInfo;
            }
            set
            {
                _totalInfo = value;
                SetNotifyPropertyChanged("TotalInfo");
            }
        }
        private string _totalInfo;

        #endregion

        #region Commands

        /// <summary>
        /// Every torrent command ignores its parameter and acts on SelectedTorrent or SelectedFile.
        /// </summary>
        public DelegateCommand<object> OpenTorrentFileCommand { get; set; }
        public DelegateCommand<object> StartCommand { get; set; }
        public DelegateCommand<object> PauseCommand { get; set; }
        public DelegateCommand<object> StopCommand { get; set; }
        public DelegateCommand<object> RemoveCommand { get; set; }
        public DelegateCommand<object> SettingsCommand { get; set; }
        public DelegateCommand<object> PropertiesCommand { get; set; }
        public DelegateCommand<object> RefreshCommand { get; set; }
        public DelegateCommand<object> SetFileNoDownloadCommand { get; set; }
        public DelegateCommand<object> SetFileNormalCommand { get; set; }
        public DelegateCommand<object> SetFileHighCommand { get; set; }
        public DelegateCommand<object> SetFileLowCommand { get; set; }
        public DelegateCommand<object> ClearProtokollCommand { get; set; }

        #endregion

        #region Methoden

        /// <summary>
        /// Builds the five filter groups. Each group lists the TorrentSimpleStatus values that
        /// refresh lets through for it.
        /// </summary>
        private void setGroups()
        {
            // Setting null first makes bound views drop the old collection before the new one
            // arrives.
            Groups = null;
            Groups = new ObservableCollection<TorrentGroup>();

            // Added first, so it becomes the default group at start-up even though its SortNumber
            // is 3.
            Groups.Add(new TorrentGroup()
            {
                GroupType = TorrentGroupsType.Aktive,
                Name = "Aktiv",
                SortNumber = 3,
                SimpleStates = new List<TorrentSimpleStatus>()
                { 
                    TorrentSimpleStatus.StoppedDownloading, 
                    TorrentSimpleStatus.Downloading, 
                    TorrentSimpleStatus.DownloadingStopping, 
                    TorrentSimpleStatus.StoppedSeeding, 
                    TorrentSimpleStatus.Seeding, 
                    TorrentSimpleStatus.SeedingStopping
                }
            });
            Groups.Add(new TorrentGroup()
            {
                GroupType = TorrentGroupsType.Downloading,
                Name = "Download",
                SortNumber = 1,
                SimpleStates = new List<TorrentSimpleStatus>()
                { 
                    TorrentSimpleStatus.StoppedDownloading, 
                    TorrentSimpleStatus.Downloading, 
                    TorrentSimpleStatus.DownloadingStopping
                }
            });
            Groups.Add(new TorrentGroup()
            {
                GroupType = TorrentGroupsType.Ready,
                Name = "Fertig",
                SortNumber = 2,
                SimpleStates = new List<TorrentSimpleStatus>()
                { 
                    TorrentSimpleStatus.StoppedSeeding,
                    TorrentSimpleStatus.Seeding, 
                    TorrentSimpleStatus.SeedingStopping, 
                    TorrentSimpleStatus.Finished
               }
            });
            // The only group that also admits None, Paused and Queued together with every running
            // and finished state.
            Groups.Add(new TorrentGroup()
            {
                GroupType = TorrentGroupsType.All,
                Name = "Alle",
                SortNumber = 0,
                SimpleStates = new List<TorrentSimpleStatus>()
                { 
                    TorrentSimpleStatus.StoppedDownloading, 
                    TorrentSimpleStatus.Downloading, 
                    TorrentSimpleStatus.DownloadingStopping, 
                    TorrentSimpleStatus.StoppedSeeding, 
                    TorrentSimpleStatus.Seeding, 
                    TorrentSimpleStatus.SeedingStopping, 
                    TorrentSimpleStatus.Finished, 
                    TorrentSimpleStatus.None, 
                    TorrentSimpleStatus.Paused, 
                    TorrentSimpleStatus.Queued
               }
            });
            Groups.Add(new TorrentGroup()
            {
                GroupType = TorrentGroupsType.NoAktive,
                Name = "Nicht Aktiv",
                SortNumber = 4,
                SimpleStates = new List<TorrentSimpleStatus>()
                { 
                    TorrentSimpleStatus.Finished, 
                    TorrentSimpleStatus.None, 
                    TorrentSimpleStatus.Paused, 
                    TorrentSimpleStatus.Queued
               }
            });

            // Picks by insertion order, not by SortNumber, so the start-up filter is the first
            // group added.
            SelectedGroup = Groups[0];
        }

        /// <summary>
        /// Loads AppSetting from Settings.xml in the settings path, or uses defaults when the file
        /// is missing. Any load error is logged and also falls back to defaults, so AppSetting is
        /// never left null by this method.
        /// </summary>
        private void loadSettings()
        {
            #region Lade Setting-Item aus XML

            try
            {
                string settingFile = System.IO.Path.Combine(new ConfigRepository().SettingsPath, "Settings.xml");
                if (FileHandler.FileExists(settingFile))
                {
                    AppSetting = FileHandler.LoadFromXML<AppSetting>(settingFile);
                    // Clears change tracking so the freshly loaded values count as unchanged.
                    AppSetting.ResetChanges();
                }
                else
                {
                    AppSetting = new AppSetting();
                }
            }
            catch (Exception ex)
            {
                // The null check lets this run even if the log collection has not been created
                // yet.
                if (Protokoll != null) Protokoll.Add(new ProtokollHelper(ProtokollHelperType.ERROR, ex.Message));
                AppSetting = new AppSetting();
            }

            #endregion
            if (AppSetting.ShowNotifyWindow)
                _notifyWindowView.ShowView();
            else
                _notifyWindowView.CloseView();
        }

        /// <summary>
        /// Writes AppSetting to the same Settings.xml that loadSettings reads, then clears its
        /// change tracking. A failed write is logged and the settings stay marked as changed.
        /// </summary>
        private void saveSettings()
        {
            #region Speicher Setting-Item in XML

            try
            {
                string settingFile = System.IO.Path.Combine(new ConfigRepository().SettingsPath, "Settings.xml");
                FileHandler.SaveToXML<AppSetting>(AppSetting, settingFile);
                AppSetting.ResetChanges();
            }
            catch (Exception ex)
            {
                Protokoll.Add(new ProtokollHelper(ProtokollHelperType.ERROR, ex.Message));
            }

            #endregion
            // Runs even when saving failed, so the notify window always follows the in-memory
            // setting.
            if (AppSetting.ShowNotifyWindow)
                _notifyWindowView.ShowView();
            else
                _notifyWindowView.CloseView();
        }

        /// <summary>
        /// Builds a new web client from AppSetting, hooks its events and performs a first refresh.
        /// Connected is set and the reconnect timer dropped only if that refresh keeps the client
        /// alive. Any exception is logged and ends in disconnect, which starts the retry timer.
        /// </summary>
        private void connect()
        {
            // Invoke blocks until the GUI thread has run connect, so a caller such as the timer
            // callback returns only after the attempt is done.
            if (_guiDispatcher.Thread != Thread.CurrentThread)
            {
                _guiDispatcher.Invoke(DispatcherPriority.DataBind, new ThreadStart(delegate
                {
                    connect();
                }));
            }
            else
            {
                // An existing client is torn down first, so two clients never raise events into
                // this model at once.
                if (_webClient != null)
                {
                    disconnect();
                }

                // With no settings loaded there is nothing to connect to, and the call is a no-op;
                // this happens during setGroups in the constructor.
                if (AppSetting != null)
                {
                    try
                    {
                        // The address is host and port joined by a colon; for example, Port 8080
                        // on host "server" gives "server:8080". RefreshSec is passed to the client
                        // as well.
                        _webClient = new UTorrentWebClient(AppSetting.Server + ":" + AppSetting.Port,
                            AppSetting.User,
                            AppSetting.Password,
                            true,
                            AppSetting.RefreshSec);

                        // Every handler below ends in a refresh, so any change reported by the
                        // server rebuilds the list.
                        _webClient.TorrentAdded += new TorrentEventHandler(_webClient_TorrentAdded);
                        _webClient.TorrentFinishedDownloading += new TorrentEventHandler(_webClient_TorrentFinishedDownloading);
                        _webClient.TorrentPaused += new TorrentEventHandler(_webClient_TorrentPaused);
                        _webClient.TorrentStarted += new TorrentEventHandler(_webClient_TorrentStarted);
                        _webClient.TorrentStopped += new TorrentEventHandler(_webClient_TorrentStopped);
                        _webClient.TorrentsUpdated += new EventHandler(_webClient_TorrentsUpdated);
                        _webClient.TorrentUnPaused += new TorrentEventHandler(_webClient_TorrentUnPaused);

                        // Skipped while another refresh is running; in that case the list is left
                        // to the refresh already in progress.
                        if (!updating)
                            refresh();
                        // A first refresh that fails disconnects again and leaves the reconnect
                        // timer running.
                        if (_webClient == null)
                            return;
                        Connected = true;
                        // A successful connect ends the retry loop started by disconnect.
                        if (_disconnectedTimer != null)
                            _disconnectedTimer.Dispose();
                        _disconnectedTimer = null;
                        Protokoll.Add(new ProtokollHelper(ProtokollHelperType.INFO, "Connected to uTorrent-Server"));
                    }
                    catch (Exception ex)
                    {
                        Protokoll.Add(new ProtokollHelper(ProtokollHelperType.ERROR, ex.Message));
                        disconnect();
                    }
                    finally
                    {
                        GC.Collect();
                    }
                }
            }

        }

        /// <summary>
        /// Rebuilds Torrents from the client's current list, filtered by SelectedGroup, and updates
        /// the totals. It then reselects the torrent by _selectedHash and hands at most one pending
        /// start-up file to the server. With no client, it tries to connect instead.
        /// </summary>
        private void refresh()
        {
            // Server events and timer callbacks may call this from other threads; the collections
            // bound to the view are only touched on the GUI thread.
            if (_guiDispatcher.Thread != Thread.CurrentThread)
            {
                _guiDispatcher.Invoke(DispatcherPriority.DataBind, new ThreadStart(delegate
                {
                    refresh();
                }));
            }
            else
            {
                if (_webClient != null)
                {
                    // Raising property changes while rebuilding can lead back here, and the flag
                    // keeps those nested calls from starting a second rebuild.
                    if (!updating)
                    {
                        updating = true;
                        try
                        {
                            if (Torrents != null)
                            {
                                Torrents = null;
                            }
                            // A new collection is assigned instead of clearing the old one, so the
                            // view rebinds once instead of reacting to every removal.
                            Torrents = new ObservableCollection<TorrentDecorator>();
                            // A client whose AutoUpdate is off is treated as lost, and the model
                            // disconnects.
                            if (_webClient.AutoUpdate)
                            {
                                _allTorrents = null;
                                _allTorrents = new List<Torrent>();
                                foreach (Torrent torrent in _webClient.Torrents)
                                {
                                    _allTorrents.Add(torrent);
                                    // Keeps a torrent only if its status is in the group's list.
                                    // For example, under "Download" a Seeding torrent goes into
                                    // _allTorrents but not into Torrents.
                                    if (SelectedGroup.SimpleStates.Where(x => x == torrent.SimpleStatus).Count() > 0)
                                        Torrents.Add(new TorrentDecorator(torrent));
                                }
                                // Totals come from _allTorrents, so they cover every torrent, not
                                // just the filtered ones.
                                calcTotalInfo();
                            }
                            else
                            {
                                updating = false;
                                disconnect();
                            }
                            GC.Collect();
                        }
                        catch (Exception ex)
                        {
                            // Any error while reading the server's list drops the connection,
                            // which also starts the reconnect timer.
                            Protokoll.Add(new ProtokollHelper(ProtokollHelperType.ERROR, ex.Message));
                            disconnect();
                        }
                        finally
                        {
                            updating = false;
                        }
                    }
                    // Runs even when the rebuild was skipped. If the hash is not in the current
                    // list, SelectedTorrent becomes null but the hash is kept.
                    if (Torrents != null)
                        SelectedTorrent = Torrents.FirstOrDefault(x => x.Hash == _selectedHash);

                    // Start-up files are handed over one per refresh and only while connected.
                    // With three queued files, it takes three refreshes (server updates, for
                    // example) to add them all.
                    if (StartupFile.File.Count > 0 && Connected)
                    {
                        string file = StartupFile.File.FirstOrDefault();
                        // The path is taken off the queue before the existence check, so a missing
                        // file is dropped without being retried.
                        StartupFile.File.Remove(file);
                        if (System.IO.File.Exists(file))
                        {
                            _addNewFile = true;
                            _webClient.AddTorrent(file);
                        }
                    }
                }
                else
                {
                    // Reached when not connected: every refresh, including one triggered by a
                    // group change, tries to connect again.
                    try
                    {
                        connect();
                    }
                    catch (Exception ex)
                    {
                        Protokoll.Add(new ProtokollHelper(ProtokollHelperType.ERROR, ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Drops the client and starts the reconnect timer if none is running. The timer is started
        /// even when no client existed, so a failed first connect keeps retrying.
        /// </summary>
        private void disconnect()
        {
            if (_guiDispatcher.Thread != Thread.CurrentThread)
            {
                _guiDispatcher.Invoke(DispatcherPriority.DataBind, new ThreadStart(delegate
                {
                    disconnect();
                }));
            }
            else
            {
                if (_webClient != null)
                {
                    // The list is cleared before the client is disposed, so the view shows no
                    // torrents while offline.
                    Torrents = null;
                    _webClient.Dispose();
                    _webClient = null;
                    Connected = false;
                    // The first retry comes after RefreshSec seconds and then repeats at that
                    // interval; for example, RefreshSec 5 retries every 5 seconds until connect
                    // disposes the timer.
                    if (_disconnectedTimer == null && AppSetting != null)
                        _disconnectedTimer = new Timer((object o) =>
                        {
                            connect();
                        }, new object(), TimeSpan.FromSeconds(AppSetting.RefreshSec), TimeSpan.FromSeconds(AppSetting.RefreshSec));
                    Protokoll.Add(new ProtokollHelper(ProtokollHelperType.WARNING, "Disconnected from uTorrent-Server"));
                }
                else
                {
                    // No client to close, but a retry timer is still ensured, so a caller's failed
                    // attempt is repeated later.
                    if (_disconnectedTimer == null && AppSetting != null)
                        _disconnectedTimer = new Timer((object o) =>
                        {
                            connect();
                        }, new object(), TimeSpan.FromSeconds(AppSetting.RefreshSec), TimeSpan.FromSeconds(AppSetting.RefreshSec));
                }
            }
            GC.Collect();
        }

        /// <summary>
        /// Lets the user pick one .torrent file and sends it to the server; nothing happens while
        /// disconnected or if the dialog is cancelled.
        /// </summary>
        private void addTorrentFile()
        {
            if (_webClient != null)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Torrent|*.torrent";
                dlg.Multiselect = false;

                if (dlg.ShowDialog() ?? false)
                {
                    // Must be set before AddTorrent, so the TorrentAdded handler sees it however
                    // soon the event arrives.
                    _addNewFile = true;
                    _webClient.AddTorrent(dlg.FileName);
                }
            }
        }

        /// <summary>
        /// Runs after TorrentAdded has set _selectedHash to the new torrent. For a torrent added by
        /// this client, when ShowDialogOnNewTorrent is on, the torrent is stopped and shown in the
        /// properties dialog so the user can confirm or discard it. Otherwise the list is refreshed
        /// and a balloon tip names the torrent.
        /// </summary>
        private void addFileExecute()
        {
            Torrent torrent;
            if (_addNewFile && AppSetting.ShowDialogOnNewTorrent)
            {
                // If the server list does not contain the hash yet, nothing happens and
                // _addNewFile stays set.
                torrent = _webClient.Torrents.FirstOrDefault(x => x.Hash == _selectedHash);
                if (torrent != null)
                {
                    // Held stopped while the dialog is open; closeProperties starts it on confirm
                    // or removes it on cancel.
                    stopTorrent(new TorrentDecorator(torrent));
                    _addNewFile = false;
                    isNewTorrent = true;
                    showProperties(torrent);
                }
            }
            else
            {
                // Cleared here too, so a later torrent added by other means is not taken for one
                // from this client.
                _addNewFile = false;
                refresh();
                // The refresh may have lost the connection, and the torrent may be gone again.
                torrent = _webClient == null ? null : _webClient.Torrents.FirstOrDefault(x => x.Hash == _selectedHash);
                if (torrent != null)
                    _eventAggregator.GetEvent<ShowBalloonTipEvent>().Publish(torrent.Name + " wurde hinzugefügt.");
            }
        }

        /// <summary>
        /// Like the other torrent actions below, this does nothing while disconnected or with no
        /// torrent given.
        /// </summary>
        private void startTorrent(TorrentDecorator torrentD)
        {
            if (_webClient != null && torrentD != null)
            {
                _webClient.TorrentStart(torrentD.Torrent);
            }
        }

        private void stopTorrent(TorrentDecorator torrentD)
        {
            if (_webClient != null && torrentD != null)
            {
                _webClient.TorrentStop(torrentD.Torrent);
            }
        }

        /// <summary>
        /// Acts as a toggle: Paused unpauses, any of the six running or stopped states pauses, and
        /// Finished, None or Queued are left alone.
        /// </summary>
        private void pauseunpauseTorrent(TorrentDecorator torrentD)
        {
            if (_webClient != null && torrentD != null)
            {
                if (torrentD.SimpleStatus == TorrentSimpleStatus.Paused)
                    _webClient.TorrentUnPause(torrentD.Torrent);
                else if (torrentD.SimpleStatus == TorrentSimpleStatus.Seeding ||
                    torrentD.SimpleStatus == TorrentSimpleStatus.StoppedDownloading ||
                    torrentD.SimpleStatus == TorrentSimpleStatus.SeedingStopping ||
                    torrentD.SimpleStatus == TorrentSimpleStatus.DownloadingStopping ||
                    torrentD.SimpleStatus == TorrentSimpleStatus.Downloading ||
                    torrentD.SimpleStatus == TorrentSimpleStatus.StoppedSeeding)
                    _webClient.TorrentPause(torrentD.Torrent);
            }
        }

        /// <summary>
        /// With withDialog, the user chooses Yes (delete the downloaded files as well), No (keep
        /// the files) or Cancel (keep the torrent). Without the dialog, the files are always
        /// deleted. The list is refreshed in every case.
        /// </summary>
        private void removeTorrent(TorrentDecorator torrentD, bool withDialog)
        {
            if (_webClient != null && torrentD != null)
            {
                if (withDialog)
                {
                    switch (MessageBox.Show("Heruntergeladene Dateien auch löschen?",
                        "Löschen",
                        MessageBoxButton.YesNoCancel,
                        MessageBoxImage.Question))
                    {
                        case MessageBoxResult.Yes:
                            _webClient.TorrentRemove(torrentD.Torrent, true);
                            break;
                        case MessageBoxResult.No:
                            _webClient.TorrentRemove(torrentD.Torrent, false);
                            break;
                        // Cancel or closing the box removes nothing, but the refresh below still
                        // runs.
                        default:
                            break;
                    }
                }
                else
                {
                    _webClient.TorrentRemove(torrentD.Torrent, true);
                }
                refresh();
            }
        }

        private void recheckTorrent(TorrentDecorator torrentD)
        {
            if (_webClient != null && torrentD != null)
            {
                _webClient.TorrentReCheck(torrentD.Torrent);
            }
        }

        /// <summary>
        /// Applies the priority to the selected file only when that changes it; for example,
        /// setting Normal on a file already at Normal sends nothing to the server and skips the
        /// refresh.
        /// </summary>
        private void setFilePriority(FilePriority priority)
        {
            if (SelectedFile == null)
                return;

            SelectedFile.Priority = priority;

            if (SelectedFile.HasChanges)
            {
                SelectedFile.SaveChanges();
                refresh();
            }
        }

        /// <summary>
        /// Handles the settings dialog closing. It may first open the edit-settings dialog with the
        /// group mappings. Changed settings are then adopted, saved and applied by reconnecting.
        /// Nothing happens unless a settings dialog is open.
        /// </summary>
        private void closeSettings(CloseSettingsHelper closeSettingsHelper)
        {
            if (_settingsController != null)
            {
                _settingsController.CloseSettingsCommand.Execute(null);
                _settingsController = null;
                // Opening edit-settings here pairs with closeEditSettings, which reopens the
                // settings dialog when the edit dialog closes.
                if (closeSettingsHelper != null && closeSettingsHelper.ShowEditSettings)
                {
                    #region ShowEditSettings

                    if (_editSettingsController == null)
                        _editSettingsController = _container.Resolve<IEditSettingsController>();
                    _editSettingsController.ShowEditSettingsCommand.Execute(closeSettingsHelper.GroupMappings);

                    #endregion
                }
                // Only a settings object marked as changed is adopted, so closing without edits
                // keeps the current connection.
                if (closeSettingsHelper != null && closeSettingsHelper.AppSetting != null && closeSettingsHelper.AppSetting.HasChanges)
                {
                    try
                    {
                        AppSetting = closeSettingsHelper.AppSetting;
                        saveSettings();
                        // Closing and reopening the connection applies new server, port,
                        // credentials or interval at once.
                        disconnect();
                        connect();
                    }
                    catch (Exception ex)
                    {
                        Protokoll.Add(new ProtokollHelper(ProtokollHelperType.ERROR, ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Closes the edit-settings dialog and returns to a fresh settings dialog built from the
        /// current AppSetting and client; the client may be null while disconnected.
        /// </summary>
        private void closeEditSettings(object obj)
        {
            if (_editSettingsController != null)
            {
                _editSettingsController.CloseEditSettingsCommand.Execute(null);
                _editSettingsController = null;
                if (_settingsController == null)
                {
                    #region ShowSettings

                    _settingsController = _container.Resolve<ISettingsController>();
                    _settingsController.ShowSettingsCommand.Execute(new SettingsCommandHelper(AppSetting, _webClient));

                    #endregion
                }
            }
        }

        /// <summary>
        /// Opens the properties dialog only if none is open; a second request while one is showing
        /// is ignored.
        /// </summary>
        private void showProperties(Torrent torrent)
        {
            if (_propertiesController == null)
            {
                #region ShowProperties

                _propertiesController = _container.Resolve<IPropertiesController>();
                // Stored so closeProperties acts on this torrent even if the selection changes
                // while the dialog is open.
                _propertiesTorrent = new TorrentDecorator(torrent);
                _propertiesController.ShowPropertiesCommand.Execute(_propertiesTorrent);

                #endregion
            }
        }

        /// <summary>
        /// Counts active torrents against all torrents and sums their speeds. Only the six
        /// downloading or seeding states count as active, whatever group is selected.
        /// </summary>
        private void calcTotalInfo()
        {
            List<TorrentSimpleStatus> states = new List<TorrentSimpleStatus>()
                { 
                    TorrentSimpleStatus.StoppedDownloading, 
                    TorrentSimpleStatus.Downloading, 
                    TorrentSimpleStatus.DownloadingStopping, 
                    TorrentSimpleStatus.StoppedSeeding, 
                    TorrentSimpleStatus.Seeding, 
                    TorrentSimpleStatus.SeedingStopping
                };

            // Lazy query over the snapshot; each Count and Sum below enumerates it again.
            IEnumerable<Torrent> actTorrents = _allTorrents.Where(x => states.Contains(x.SimpleStatus));
            int all = _allTorrents.Count;
            int act = actTorrents.Count();
            string up = Utilities.FormatFileSize(actTorrents.Sum(x => x.SpeedUploadBytes), Utilities.FileSizeFormat.KiloBytes);
            string down = Utilities.FormatFileSize(actTorrents.Sum(x => x.SpeedDownloadBytes), Utilities.FileSizeFormat.KiloBytes);

            // For example, 10 torrents of which 3 are downloading or seeding gives "Torrents: 3/10
            // | Down: … | Up: …", with speeds formatted in kilobytes.
            TotalInfo = "Torrents: " + act + "/" + all + " | Down: " + down + " | Up: " + up;
            // The speed events carry raw byte sums rather than formatted text.
            _eventAggregator.GetEvent<UpdateSpeedDownInfoEvent>().Publish(new SpeedHelper(actTorrents.Sum(x => x.SpeedDownloadBytes)));
            _eventAggregator.GetEvent<UpdateSpeedUpInfoEvent>().Publish(new SpeedHelper(actTorrents.Sum(x => x.SpeedUploadBytes)));
            _eventAggregator.GetEvent<UpdateNotifyToolTipInfoEvent>().Publish(TotalInfo);
        }

        #endregion

        #region CommandExecutes

        private void openTorrentFileCommandExecute(object o)
        {
            addTorrentFile();
        }

        private void startCommandExecute(object o)
        {
            startTorrent(SelectedTorrent);
        }

        private void pauseCommandExecute(object o)
        {
            pauseunpauseTorrent(SelectedTorrent);
        }

        private void stopCommandExecute(object o)
        {
            stopTorrent(SelectedTorrent);
        }

        private void removeCommandExecute(object o)
        {
            removeTorrent(SelectedTorrent, true);
        }

        /// <summary>
        /// Opens the settings dialog unless one is already open, passing the current settings and
        /// client.
        /// </summary>
        private void settingsCommandExecute(object o)
        {
            if (_settingsController == null)
            {
                #region ShowSettings

                _settingsController = _container.Resolve<ISettingsController>();
                _settingsController.ShowSettingsCommand.Execute(new SettingsCommandHelper(AppSetting, _webClient));

                #endregion
            }
        }

        /// <summary>
        /// Needs a selected torrent; otherwise the command does nothing.
        /// </summary>
        private void propertiesCommandExecute(object o)
        {
            if (SelectedTorrent != null)
                showProperties(SelectedTorrent.Torrent);
        }

        private void refreshCommandExecute(object o)
        {
            refresh();
        }

        private void fileNoDownloadCommandExecute(object o)
        {
            setFilePriority(FilePriority.Skip);
        }

        private void fileNormalCommandExecute(object o)
        {
            setFilePriority(FilePriority.Normal);
        }

        private void fileHighCommandExecute(object o)
        {
            setFilePriority(FilePriority.High);
        }

        private void fileLowCommandExecute(object o)
        {
            setFilePriority(FilePriority.Low);
        }

        /// <summary>
        /// Assigns a new empty collection so bound views rebind to it.
        /// </summary>
        private void clearProtokollCommandExecute(object o)
        {
            Protokoll = null;
            Protokoll = new ObservableCollection<ProtokollHelper>();
        }

        #endregion

        #region WebClient-Events

        /// <summary>
        /// The server-event handlers below share one pattern: refresh unless a refresh is already
        /// running. Since refresh marshals to the GUI thread, they may be raised on any thread.
        /// </summary>
        private void _webClient_TorrentUnPaused(object sender, TorrentEventArgs e)
        {
            if (!updating)
                refresh();
        }

        private void _webClient_TorrentsUpdated(object sender, EventArgs e)
        {
            if (!updating)
                refresh();
        }

        private void _webClient_TorrentStopped(object sender, TorrentEventArgs e)
        {
            if (!updating)
                refresh();
        }

        private void _webClient_TorrentStarted(object sender, TorrentEventArgs e)
        {
            if (!updating)
                refresh();
        }

        private void _webClient_TorrentPaused(object sender, TorrentEventArgs e)
        {
            if (!updating)
                refresh();
        }

        private void _webClient_TorrentFinishedDownloading(object sender, TorrentEventArgs e)
        {
            if (!updating)
                refresh();
            // The balloon tip is published even when the refresh was skipped.
            _eventAggregator.GetEvent<ShowBalloonTipEvent>().Publish(e.Torrent.Name + " wurde fertig.");
        }

        private void _webClient_TorrentAdded(object sender, TorrentEventArgs e)
        {
            // Setting the hash first makes addFileExecute find the new torrent and makes the next
            // refresh select it.
            _selectedHash = e.Torrent.Hash;
            addFileExecute();
        }

        #endregion
    }
}
