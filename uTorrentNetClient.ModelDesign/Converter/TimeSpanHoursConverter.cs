/*
 * Two-way WPF converter between a TimeSpan and a number of hours. Convert gives TotalHours and
 * ConvertBack parses hours text into a TimeSpan. An unexpected target type or source value falls
 * back to zero in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace uTorrentNetClient.ModelDesign.Converter
{
    [ValueConversion(typeof(TimeSpan), typeof(double))]
    public class TimeSpanHoursConverter : IValueConverter
    {

        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert only answers when a string target is requested, and the result is still a
            // double; every other case returns the int 0.
            if (targetType != typeof (string))
            {
                return 0;
            }

            if (value is TimeSpan)
            {
                // Fractional hours are kept, e.g. 90 minutes gives 1.5.
                return ((TimeSpan)value).TotalHours;
            }
            
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(TimeSpan))
            {
                return TimeSpan.FromHours(0);
            }

            if (value is string)
            {
                double val = 0;
                // TryParse uses the binding's culture argument, in which the hours are shown; text
                // that does not parse gives 0 hours.
                double.TryParse(value.ToString(), NumberStyles.Float | NumberStyles.AllowThousands, culture, out val);
                // For example "2.5" under en-US parses to 2.5, which gives 2 hours 30 minutes.
                return TimeSpan.FromHours(val);
            }

            return TimeSpan.FromHours(0);
        }

        #endregion
    }
}
