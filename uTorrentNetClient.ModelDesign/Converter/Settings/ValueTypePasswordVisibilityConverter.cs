/*
 * Maps a SettingsValueType to the Visibility of the password editor: only Password gives Visible,
 * while Text, Bool, Nummer and Integer give Hidden, which keeps the control's layout space. It is
 * the counterpart of ValueTypeOtherVisibilityConverter for Text, Nummer, Integer and Password, and
 * Bool is Hidden in both.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using uTorrentNetClient.ModelDesign.Helper;

namespace uTorrentNetClient.ModelDesign.Converter.Settings
{
    [ValueConversion(typeof(SettingsValueType), typeof(Visibility))]
    public class ValueTypePasswordVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof (Visibility))
            {
                return null;
            }

            if (value is SettingsValueType)
            {
                switch((SettingsValueType)value)
                {
                    case SettingsValueType.Text:
                        return Visibility.Hidden;

                    case SettingsValueType.Bool:
                        return Visibility.Hidden;

                    case SettingsValueType.Password:
                        return Visibility.Visible;

                    case SettingsValueType.Nummer:
                        return Visibility.Hidden;

                    case SettingsValueType.Integer:
                        return Visibility.Hidden;
                
                }
            }

            // Null when the source is not a SettingsValueType or holds a value outside the five
            // cases.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack always throws, so only one-way bindings can use this converter.
            throw new NotImplementedException();
        }

        #endregion
    }
}
