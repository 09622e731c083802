/*
 * One-way converter that formats a byte count as display text with the web client's
 * Utilities.FormatFileSize, passing true and the unit B; converting back throws.
 */
using System;
using System.Windows.Data;
using Cleverscape.UTorrentClient.WebClient;

namespace uTorrentNetClient.ModelDesign.Converter
{
    [ValueConversion(typeof(long), typeof(String))]
    public class SizeBytesShowZeroDisplayConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(String))
                return null;

            // Only a boxed long matches, so an int or double bound here returns null instead of
            // being formatted.
            if (value is long)
            {
                long b = (long)value;
                return Utilities.FormatFileSize(b,true,"B");
            }


            return null;


        }
    

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
