/*
 * Settings model contract that holds a view, an AppSetting and a uTorrent web client, raises
 * change notifications and offers SetGroups.
 */
using System.ComponentModel;
using uTorrentNetClient.ModelDesign.Helper;
using Cleverscape.UTorrentClient.WebClient;


namespace uTorrentNetClient.ModelDesign.Contracts
{
	public interface ISettingsModel : INotifyPropertyChanged
	{
		#region Proerties
		ISettingsView View { get; set; }
		AppSetting AppSettings { get; set;}
		UTorrentWebClient WebClient { get; set; }
		#endregion

		#region Methoden

		void SetGroups();

		#endregion
	}
}
