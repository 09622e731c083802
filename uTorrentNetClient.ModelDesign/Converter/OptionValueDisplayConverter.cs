/*
 * One-way converter that shows a three-state OptionValue as text: Omit as an empty string, Off as
 * Aus and On as An. It answers only a String target; other targets, other value types and unlisted
 * enum values give null, and ConvertBack throws.
 */
using System;
using System.Windows.Data;

namespace uTorrentNetClient.ModelDesign.Converter
{
    [ValueConversion(typeof(Cleverscape.UTorrentClient.WebClient.OptionValue), typeof(String))]
    public class OptionValueDisplayConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(String))
                return null;

            // The type test also rejects null, which then reaches the final return.
            if (value is Cleverscape.UTorrentClient.WebClient.OptionValue)
            {
                Cleverscape.UTorrentClient.WebClient.OptionValue b = (Cleverscape.UTorrentClient.WebClient.OptionValue)
                                                                     value;
                switch (b)
                {
                    case Cleverscape.UTorrentClient.WebClient.OptionValue.Omit:
                        // Omit yields an empty, non-null string, distinct from the null returned
                        // for unrecognised input.
                        return "";
                    case Cleverscape.UTorrentClient.WebClient.OptionValue.Off:
                        return "Aus";
                    case Cleverscape.UTorrentClient.WebClient.OptionValue.On:
                        return "An";
                }
            }                
            return null;                

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
