/*
 * Shell window contract with show and close operations, a read-write WPF WindowState and a
 * settable data context.
 */
using System.Windows;

namespace uTorrentNetClient.ModelDesign.Contracts
{
    public interface IShellView
    {
		#region Methods

		void ShowView();
		void CloseView();

		#endregion

		#region Properties

		WindowState WindowState { get; set; }
        object DataContext { set; }

		#endregion
	}
}
