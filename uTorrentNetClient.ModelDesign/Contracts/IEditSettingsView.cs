/*
 * View contract that only lets a model set its data context.
 */
namespace uTorrentNetClient.ModelDesign.Contracts
{
	public interface IEditSettingsView
	{
		#region Properties
		object DataContext { set; }
		#endregion
	}
}
