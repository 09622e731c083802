/*
 * Two-way converter between the web client's three-state OptionValue and a nullable bool, for
 * binding options to check boxes. On maps to true, and Off and Omit both map to false. Going back,
 * true gives On and false gives Off, so an Omit value written back after a round trip becomes Off.
 */
using System;
using Cleverscape.UTorrentClient.WebClient;
using System.Windows.Data;

namespace uTorrentNetClient.ModelDesign.Converter
{
    [ValueConversion(typeof(OptionValue), typeof(bool))]
    public class OptionValueBoolConverter : IValueConverter
    {
      
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(bool?))
                return null;

            if (value is OptionValue)
            {
                OptionValue b = (OptionValue)value;
                switch (b)
                {
                    case OptionValue.Omit:
                        return false;
                    case OptionValue.Off:
                        return false;
                    case OptionValue.On:
                        return true;
                }
            }                
            return null;                

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(OptionValue))
                return OptionValue.Omit;

            // Anything that is not a bool, including null, becomes Omit, as does any target type
            // other than OptionValue.
            if (value is bool)
            {
                bool b = (bool)value;
                if (b)
                    return OptionValue.On;
                else return OptionValue.Off;

            }


            return OptionValue.Omit;


        }
    }
}
