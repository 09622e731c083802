/*
 * Three severity levels, INFO, WARNING and ERROR, as named values.
 */
namespace uTorrentNetClient.ModelDesign.Helper
{
	public enum ProtokollHelperType
	{
		INFO,
		WARNING,
		ERROR
	}
}
