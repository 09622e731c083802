/*
 * Properties model contract that holds its view and a TorrentDecorator, and raises property change
 * notifications.
 */
using System.ComponentModel;
using uTorrentNetClient.ModelDesign.Helper;
using Microsoft.Practices.Composite.Presentation.Commands;


namespace uTorrentNetClient.ModelDesign.Contracts
{
	public interface IPropertiesModel : INotifyPropertyChanged
	{
		#region Proerties
		IPropertiesView View { get; set; }
		TorrentDecorator Torrent { get; set; }
		#endregion
	}
}
