/*
 * Value kinds for a setting, and EditSettingsModel offers all of them as ValueTypes.
 */
namespace uTorrentNetClient.ModelDesign.Helper
{
	public enum SettingsValueType
	{
		Text,
		Nummer,
		Bool,
		Integer,
		Password
	}
}
