/*
 * Converts between minutes and whole hours.
 */
namespace uTorrentNetClient.ModelDesign.OptionalConverter
{
    public static class MinToHoursConverter
    {
        public static int Forward(int value)
        {
            // Integer division truncates, so 90 gives 1, and Backward(1) gives 60.
            return value / 60;
        }

        public static int Backward(int value)
        {
            return value * 60;
        }
    }
}
