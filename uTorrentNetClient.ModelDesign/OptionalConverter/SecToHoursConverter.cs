/*
 * Converts whole seconds to hours and back with integer arithmetic, so Forward(5400) gives 1 and
 * Backward(1) gives 3600.
 */
namespace uTorrentNetClient.ModelDesign.OptionalConverter
{
    public static class SecToHoursConverter
    {
        public static int Forward(int value)
        {
            return value / 60 / 60;
        }

        public static int Backward(int value)
        {
            return value * 60 * 60;
        }
    }
}
