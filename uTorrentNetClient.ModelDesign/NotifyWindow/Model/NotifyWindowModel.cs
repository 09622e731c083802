/*
 * Backs the notification pop-up by holding the ten most recent download and upload speed samples
 * and the tray tooltip text, all fed by event-aggregator subscriptions made in the constructor.
 * Each new sample goes through a bounded add that evicts the entry with the earliest Time once ten
 * are held. The ObservableCollections and the ToolTip property notify bound views of every change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using uTorrentNetClient.ModelDesign.Contracts;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Events;
using uTorrentNetClient.ModelDesign.EditSettings.View;
using uTorrentNetClient.ModelDesign.EditSettings.Model;
using Unity;

namespace uTorrentNetClient.ModelDesign.NotifyWindow.Model
{
    /// <summary>
    /// Modell für die NotifyPopUp
    /// </summary>
    public class NotifyWindowModel : Base, INotifyWindowModel
    {
        public NotifyWindowModel(IEventAggregator eventAggregator)
        {
            this.SpeedDown = new ObservableCollection<Helper.SpeedHelper>();
            this.SpeedUp = new ObservableCollection<Helper.SpeedHelper>();

            eventAggregator.GetEvent<Events.UpdateSpeedDownInfoEvent>().Subscribe(this.addSpeedDown);
            eventAggregator.GetEvent<Events.UpdateSpeedUpInfoEvent>().Subscribe(this.addSpeedUp);
            eventAggregator.GetEvent<Events.UpdateNotifyToolTipInfoEvent>().Subscribe(this.setToolTip);

            // Both series are filled with ten zero-speed samples dated now and the nine previous
            // days, so they start full. The first real sample then evicts the one dated nine days
            // back.
            for (int i = 0; i < 10; i++)
            {
                this.addSpeedDown(new Helper.SpeedHelper(DateTime.Now.AddDays(-i), 0));
                this.addSpeedUp(new Helper.SpeedHelper(DateTime.Now.AddDays(-i), 0));
            }
        }

        /// <summary>
        /// fügt ein SpeedDownWert hinzu
        /// </summary>
        /// <param name="speedHelper"></param>
        void addSpeedDown(Helper.SpeedHelper speedHelper)
        {
            // Once ten samples are held, one is removed before the add, so the count stays at ten.
            if (this.SpeedDown.Count >= 10)
            {
                // The entry with the earliest Time is removed, not necessarily the first one
                // added, so a sample with an older timestamp is evicted first on the next add. If
                // several entries share that time, only the first match is removed.
                Helper.SpeedHelper sh = this.SpeedDown.FirstOrDefault(x=>x.Time == this.SpeedDown.Min(y=>y.Time));
                if (sh != null)
                    this.SpeedDown.Remove(sh);
            }

            this.SpeedDown.Add(speedHelper);
        }

        /// <summary>
        /// fügt ein SpeedUpWert hinzu
        /// </summary>
        /// <param name="speedHelper"></param>
        void addSpeedUp(Helper.SpeedHelper speedHelper)
        {
            if (this.SpeedUp.Count >= 10)
            {
                Helper.SpeedHelper sh = this.SpeedUp.FirstOrDefault(x => x.Time == this.SpeedUp.Min(y => y.Time));
                if (sh != null)
                    this.SpeedUp.Remove(sh);
            }

            this.SpeedUp.Add(speedHelper);
        }

        /// <summary>
        /// setzt die ToolTip Info
        /// </summary>
        /// <param name="toolTip"></param>
        private void setToolTip(string toolTip)
        {
            // Setting ToolTip raises PropertyChanged, which refreshes any binding to it.
            this.ToolTip = toolTip;
        }

        #region Properties

        /// <summary>
        /// Die letzten 10 DownloadGeschwindigkeiten
        /// </summary>
        public ObservableCollection<Helper.SpeedHelper> SpeedDown { get; set; }

        /// <summary>
        /// Die letzten 10 UploadGeschwindigkeiten
        /// </summary>
        public ObservableCollection<Helper.SpeedHelper> SpeedUp { get; set; }

        private string _toolTip;
        /// <summary>
        /// NotifyIcon Tooltip
        /// </summary>
        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; 
            SetNotifyPropertyChanged("ToolTip");
            }
        }
        #endregion
    }
}
