/*
 * Main view contract that only accepts a data context being set.
 */
namespace uTorrentNetClient.ModelDesign.Contracts
{
	public interface IMainView
	{
		#region Properties
		object DataContext { set; }
		#endregion
	}
}
