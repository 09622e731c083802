/*
 * Notification window that sits at the bottom-right of the primary screen. CloseView only hides
 * it, so ShowView can show it again, while Destroy closes it for good.
 */
using System.Windows;
using uTorrentNetClient.ModelDesign.Contracts;

namespace uTorrentNetClient.ModelDesign.NotifyWindow.View
{
    public partial class NotifyWindowView : Window, INotifyWindowView
    {
        #region ctor
       public NotifyWindowView(INotifyWindowModel notifyWindowModel)
        {
            this.DataContext = notifyWindowModel;
            this.InitializeComponent();
            // Width and Height are read after InitializeComponent, so the size set in XAML
            // applies. For example, a 300×100 window on a 1920×1080 screen gets Left 1620 and Top
            // 930, which is 50 pixels above the bottom.
            Left = System.Windows.SystemParameters.PrimaryScreenWidth -this.Width;
            Top = System.Windows.SystemParameters.PrimaryScreenHeight - this.Height - 50;
        }
        #endregion


        #region Implementation of INotifyWindowView

        public void ShowView()
        {
            base.Show();
        }

        public void CloseView()
        {
            base.Hide();
        }

        public void Destroy()
        {
            base.Close();
        }

        object INotifyWindowView.DataContext
        {
            set { this.DataContext = value; }
        }

        #endregion
    }
}
