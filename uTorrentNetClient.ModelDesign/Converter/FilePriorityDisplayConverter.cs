/*
 * Turns a file priority into a German display label for WPF data binding; only one-way conversion
 * is offered, because converting back throws.
 */
namespace uTorrentNetClient.ModelDesign.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;


    /// <summary>
    /// Converts a <see cref="FilePriority"/> to a <see cref="String"/> for displaying
    /// </summary>
    [ValueConversion(typeof(Cleverscape.UTorrentClient.WebClient.FilePriority), typeof(string))]
    public class FilePriorityDisplayConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="FilePriority"/> to a <see cref="String"/> for displaying
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any target type other than string yields null, so the binding gets no label instead
            // of a value of the wrong type.
            if (targetType != typeof(string))
            {
                return null;
            }

            // Values that are not a FilePriority, including null, fall through to the final null.
            if (value is Cleverscape.UTorrentClient.WebClient.FilePriority)
            {
                switch ((Cleverscape.UTorrentClient.WebClient.FilePriority)value)
                {
                    case Cleverscape.UTorrentClient.WebClient.FilePriority.Skipped:
                        return "Nicht Herunterladen";
                    case Cleverscape.UTorrentClient.WebClient.FilePriority.High:
                        return "Hoch";
                    case Cleverscape.UTorrentClient.WebClient.FilePriority.Low:
                        return "Niedrig";
                    case Cleverscape.UTorrentClient.WebClient.FilePriority.Normal:
                        return "Normal";
                }
            }

            // Also reached for a FilePriority value outside the four listed cases.
            return null;
        }

        /// <summary>
        /// A two-way binding that pushes a label back gets NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
