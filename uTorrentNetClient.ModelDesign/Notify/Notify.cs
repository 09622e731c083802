/*
 * Manages the system-tray icon. It creates a visible NotifyIcon with a two-item context menu, then
 * listens on the event aggregator for window-state changes, balloon messages and tooltip text. The
 * last non-minimized window state is kept in _pState, so a double-click on the icon or the first
 * menu item restores the shell to that state. ShellView must be assigned after construction; until
 * then, the restore, close and balloon actions do nothing. CloseIcon hides and disposes the icon.
 */
using System;
using uTorrentNetClient.ModelDesign.Contracts;
using Microsoft.Practices.Composite.Events;
using System.Windows;
using System.Windows.Forms;

namespace uTorrentNetClient.ModelDesign.Notify
{
    public class Notify : INotify
    {
        public Notify(IEventAggregator eventAggregator)
        {
            this._nIcon = new NotifyIcon();
            this._nIcon.Icon = Properties.Resources.TheFatController;
            this._nIcon.Visible = true;

            this._nIcon.DoubleClick += this._nIcon_DoubleClick;

            // Normal is the state used for restoring until a non-minimized state has been
            // reported.
            this._pState = WindowState.Normal;

            this._nIcon.ContextMenu = new ContextMenu();
            this._nIcon.ContextMenu.MenuItems.Add("Anzeigen", showApp);
            this._nIcon.ContextMenu.MenuItems.Add("Beenden", closeApp);


            eventAggregator.GetEvent<Events.ChangeWindowStateEvent>().Subscribe(this.changeWindowStateEventExecute);
            eventAggregator.GetEvent<Events.ShowBalloonTipEvent>().Subscribe(this.showBalloonTipEventExecute);
            eventAggregator.GetEvent<Events.UpdateNotifyToolTipInfoEvent>().Subscribe(this.updateToolTipInfo);
        }

        /// <summary>
        /// Zeigt die App
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void showApp(object sender, EventArgs e)
        {
            // Restoring only acts on a minimized shell; a visible window keeps its current state.
            if (this.ShellView != null && this.ShellView.WindowState == WindowState.Minimized)
            {
                this.ShellView.WindowState = this._pState;
            }
        }

        /// <summary>
        /// Beendet die App
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void closeApp(object sender, EventArgs e)
        {
            if (this.ShellView != null)
            {
                this.ShellView.CloseView();
            }
        }

        /// <summary>
        /// Aktualisiert den NotifyToolTip
        /// </summary>
        /// <param name="obj"></param>
        void updateToolTipInfo(string obj)
        {
            _nIcon.Text = obj;
        }

        /// <summary>
        /// Zeigt eine Info Meldung 
        /// </summary>
        /// <param name="obj"></param>
        void showBalloonTipEventExecute(string obj)
        {
            // Balloons appear only while the shell is minimized, with a 4000-millisecond timeout;
            // otherwise the message is dropped.
            if (this.ShellView != null && this.ShellView.WindowState == WindowState.Minimized)
                this._nIcon.ShowBalloonTip(4000, "uTorrent-Net Client", obj, ToolTipIcon.Info);
        }

        void changeWindowStateEventExecute(WindowState obj)
        {
            // Minimized is never stored, so restoring cannot leave the window minimized. For
            // example, if Maximized and then Minimized are reported, _pState stays Maximized.
            if (_pState != obj)
                if (obj != WindowState.Minimized)
                    _pState = obj;
        }

        private void _nIcon_DoubleClick(object sender, EventArgs e)
        {
            if (this.ShellView != null && this.ShellView.WindowState == WindowState.Minimized)
            {
                this.ShellView.WindowState = this._pState;
            }
        }

        private WindowState _pState;
        private NotifyIcon _nIcon;

        #region Properties

        /// <summary>
        /// Referenz auf den Win-ShellView
        /// </summary>
        public IShellView ShellView { get; set; }

        #endregion


        /// <summary>
        /// Schließt und deaktiviert den NotifyIcon
        /// </summary>
        public void CloseIcon()
        {
            // Visible is cleared before Dispose so the tray entry is taken away.
            this._nIcon.Visible = false;
            this._nIcon.Dispose();
        }
    }
}
