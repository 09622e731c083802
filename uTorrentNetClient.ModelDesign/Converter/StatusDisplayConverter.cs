/*
 * Maps a TorrentSimpleStatus value to a fixed English label for one-way WPF bindings. The method
 * returns null when the target type is not string, when the value is not a TorrentSimpleStatus,
 * and when the status has no case below. Converting back throws.
 */
using System;
using System.Windows.Data;
using Cleverscape.UTorrentClient.WebClient;

namespace uTorrentNetClient.ModelDesign.Converter
{
    [ValueConversion(typeof(TorrentSimpleStatus), typeof(string))]
    public class StatusDisplayConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The type check comes before the value check, so a binding to a non-string target
            // gets null even for a valid status.
            if (targetType != typeof(string))
                return null;

            if (value is TorrentSimpleStatus)
                switch ((TorrentSimpleStatus) value)
                {
                    // Each case returns a fixed label; most match the enum name with spaces added,
                    // but StoppedDownloading is shown as "Stopped".
                    case TorrentSimpleStatus.Queued:
                        return "Queued";
                    case TorrentSimpleStatus.Downloading:
                        return "Downloading";
                    case TorrentSimpleStatus.ErrorDownloading:
                        return "Error Downloading";
                    case TorrentSimpleStatus.StoppedDownloading:
                        return "Stopped";
                    case TorrentSimpleStatus.QueuedSeed:
                        return "Queued Seed";
                    case TorrentSimpleStatus.Seeding:
                        return "Seeding";
                    case TorrentSimpleStatus.ErrorSeeding:
                        return "Error Seeding";
                    case TorrentSimpleStatus.Finished:
                        return "Finished";
                    case TorrentSimpleStatus.Paused:
                        return "Paused";
                    case TorrentSimpleStatus.Error:
                        return "Error";

                }

            // Reached both for values that are not a TorrentSimpleStatus and for enum members that
            // have no case above.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No status is rebuilt from a label, so only one-way bindings work.
            throw new NotSupportedException();
        }

        #endregion
    }
}
