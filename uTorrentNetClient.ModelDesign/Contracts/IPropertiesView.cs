/*
 * Properties view contract that only accepts a data context being set.
 */
namespace uTorrentNetClient.ModelDesign.Contracts
{
	public interface IPropertiesView
	{
		#region Properties
		object DataContext { set; }
		#endregion
	}
}
