/*
 * Holds the client's connection and display preferences: server, port, user, password, refresh
 * interval and two notification flags. Every setter first hands the old and new value to the base
 * class's setHasChanges, then stores the value and raises a change notification with the
 * property's name. The constructor sets a refresh interval of 10 and turns the notify window on;
 * all other fields keep their language defaults.
 */
namespace uTorrentNetClient.ModelDesign.Helper
{
    public class AppSetting : Base
    {

        /// <summary>
        /// The defaults go through the property setters, so setHasChanges and change notification
        /// also run while the object is being built.
        /// </summary>
        public AppSetting ()
        {
            RefreshSec = 10;
            ShowNotifyWindow = true;
        }
        private string _server;
        private int _port;
        private string _user;
        private string _password;
        private int _refreshSec;
        private bool _showNotifyWindow;
        private bool _showDialogOnNewTorrent;


        public string Server
        {
            get { return _server; }
            set
            {                
                // This call must come before the assignment, because afterwards the old value is
                // gone; every setter below keeps the same order.
                setHasChanges(_server, value);
                _server = value;
                // The name string must match the property name exactly, or bindings will not
                // refresh; renaming a property means updating this literal too.
                SetNotifyPropertyChanged("Server");
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {                
                setHasChanges(_port, value);
                _port = value;
                SetNotifyPropertyChanged("Port");
            }
        }

        public string User
        {
            get { return _user; }
            set
            {                
                setHasChanges(_user, value);
                _user = value;
                SetNotifyPropertyChanged("User");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {                
                setHasChanges(_password, value);
                _password = value;
                SetNotifyPropertyChanged("Password");
            }
        }

        public int RefreshSec
        {
            get { return _refreshSec; }
            set
            {                
                setHasChanges(_refreshSec, value);
                _refreshSec = value;
                SetNotifyPropertyChanged("RefreshSec");
            }
        }

        public bool ShowNotifyWindow
        {
            get { return _showNotifyWindow; }
            set
            {
                setHasChanges(_showNotifyWindow, value);
                _showNotifyWindow = value;
                SetNotifyPropertyChanged("ShowNotifyWindow");
            }
        }

        public bool ShowDialogOnNewTorrent
        {
            get { return _showDialogOnNewTorrent; }
            set
            {
                setHasChanges(_showDialogOnNewTorrent, value);
                _showDialogOnNewTorrent = value;
                SetNotifyPropertyChanged("ShowDialogOnNewTorrent");
            }
        }

    }
}
