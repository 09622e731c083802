/*
 * Settings view contract that only accepts a data context being set.
 */
namespace uTorrentNetClient.ModelDesign.Contracts
{
    public interface ISettingsView
    {
		#region Properties

		object DataContext { set; }

		#endregion
	}
}
