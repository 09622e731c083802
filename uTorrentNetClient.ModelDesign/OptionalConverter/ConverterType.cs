/*
 * Converter choices, and EditSettingsModel lists all four, with Kein first, as ConverterTypes.
 */
namespace uTorrentNetClient.ModelDesign.OptionalConverter
{
	public enum ConverterType
	{
		Kein,
		MinToHours,
		IntToBool,
		SecToHours
	}
}
