/*
 * Main model contract that holds its view and raises property change notifications.
 */
using System.ComponentModel;

namespace uTorrentNetClient.ModelDesign.Contracts
{
	public interface IMainModel : INotifyPropertyChanged
	{
		#region Proerties
		IMainView View { get; set; }
		#endregion
	}
}
