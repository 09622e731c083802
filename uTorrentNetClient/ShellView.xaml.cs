    /*
     * Main window that ties its state to the tray notification parts. Minimizing hides it from the
     * taskbar and restoring brings it forward, and each change is published as a
     * ChangeWindowStateEvent. Closing it also closes and destroys the notify window and removes
     * the tray icon.
     */
    using Microsoft.Practices.Composite.Events;
    using System.Windows;
    using System.Threading;
    using System.ComponentModel;
    using uTorrentNetClient.ModelDesign.Contracts;
    using uTorrentNetClient.ModelDesign.Events;

    namespace uTorrentNetClient
    {
        /// <summary>
        /// Interaction logic for ShellView.xaml
        /// </summary>
        public partial class ShellView : Window, IShellView
        {
            private readonly IEventAggregator _eventAggregator;
            private readonly INotify _notify;
            private readonly INotifyWindowView _notifyWindowView;
            private bool closing = false;

            public ShellView(IEventAggregator eventAggregator,
                             INotify notify,
                             INotifyWindowView notifyWindowView)
            {
                _eventAggregator = eventAggregator;
                _notify = notify;
                _notifyWindowView = notifyWindowView;
                // INotify receives this window as its ShellView before InitializeComponent runs.
                _notify.ShellView = this;
                InitializeComponent();
                StateChanged += ShellView_StateChanged;
                Closing += ShellView_Closing;
            }

            private void ShellView_Closing(object sender, CancelEventArgs e)
            {
            _notifyWindowView.CloseView();
            _notifyWindowView.Destroy();
            _notify.CloseIcon();
        }

        private void ShellView_StateChanged( object sender, System.EventArgs e )
        {
            if (WindowState == WindowState.Minimized)
            {
                ShowInTaskbar = false;
                _eventAggregator.GetEvent<ChangeWindowStateEvent>().Publish(WindowState);
            }
            else
            {
                ShowInTaskbar = true;
                _eventAggregator.GetEvent<ChangeWindowStateEvent>().Publish(WindowState);

                // Switching Topmost on and then off pulls the restored window in front of other
                // windows. Thread.Sleep holds the UI thread for the 10 ms in between.
                Topmost = true;
                Thread.Sleep(10);
                Topmost = false;
            }
        }

            public void ShowView()
            {
                Show();
                // The notify window is shown only after the main window. CreateShell is the
                // caller.
                _notifyWindowView.ShowView();
            }

            public void CloseView()
            {
                this.Close();
            }
        }
    }
