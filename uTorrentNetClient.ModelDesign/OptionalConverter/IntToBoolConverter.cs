/*
 * Maps int to bool and back: only 1 reads as true, so 2 gives false, and true writes back 1.
 */
namespace uTorrentNetClient.ModelDesign.OptionalConverter
{
	public static class IntToBoolConverter
	{
		public static bool Forward(int value)
		{
			return value == 1;
		}
		public static int Backward(bool value)
		{
			return value ? 1 : 0;
		}
	}
}
