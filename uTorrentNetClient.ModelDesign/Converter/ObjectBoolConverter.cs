/*
 * Reads any bound value as a boolean by parsing its ToString text, and passes booleans back
 * unchanged.
 */
using System;
using System.Windows.Data;

namespace uTorrentNetClient.ModelDesign.Converter
{
    [ValueConversion(typeof(object), typeof(bool))]
    public class ObjectBoolConverter : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a nullable-bool target, such as a check box's IsChecked, is served; any other
            // target gets false.
            if (targetType != typeof(bool?))
                return false;

            if (value != null)
            {
                bool ret = false;
                // bool.TryParse accepts True or False in any letter case; other text, such as 1 or
                // yes, leaves ret false.
                bool.TryParse(value.ToString(), out ret);                
                return ret;
            }


            return false;


        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(object))
                return null;

            if (value is bool)
            {
                return value;
            }


            return null;


        }
    }
}
