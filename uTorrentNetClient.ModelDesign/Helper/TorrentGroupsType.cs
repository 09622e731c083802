/*
 * Five named torrent group categories, with All as the default value 0.
 */
namespace uTorrentNetClient.ModelDesign.Helper
{
	public enum TorrentGroupsType
	{
		All,
		Downloading,
		Ready,
		Aktive,
		NoAktive
	}
}
