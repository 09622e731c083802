/*
 * Shows an editor element only for boolean settings: a SettingsValueType of Bool gives Visible,
 * while Text, Nummer, Integer and Password give Hidden. Hidden keeps the element's layout space,
 * unlike Collapsed. Non-enum values, unlisted members or a target other than Visibility give null,
 * and converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using uTorrentNetClient.ModelDesign.Helper;

namespace uTorrentNetClient.ModelDesign.Converter.Settings
{
    [ValueConversion(typeof(SettingsValueType), typeof(Visibility))]
    public class ValueTypeBoolVisibilityConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
                return null;

            if (value is SettingsValueType)
            {
                SettingsValueType vt = (SettingsValueType)value;
                // Adding a member to SettingsValueType without a case here makes it return null
                // rather than Hidden.
                switch (vt)
                {
                    case SettingsValueType.Text:
                    case SettingsValueType.Nummer:
                    case SettingsValueType.Integer:
                    case SettingsValueType.Password:
                        return Visibility.Hidden;
                    case SettingsValueType.Bool:
                        return Visibility.Visible;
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
