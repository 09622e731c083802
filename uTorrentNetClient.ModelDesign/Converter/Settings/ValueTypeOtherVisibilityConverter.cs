/*
 * WPF value converter that turns a SettingsValueType into the Visibility of the editor for plain
 * values. Text, Nummer and Integer give Visible, while Bool and Password give Hidden, so the
 * hidden control still keeps its layout space. ValueTypePasswordVisibilityConverter gives the
 * password editor's visibility for the same input.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using uTorrentNetClient.ModelDesign.Helper;

namespace uTorrentNetClient.ModelDesign.Converter.Settings
{
    [ValueConversion(typeof(SettingsValueType), typeof(Visibility))]
    public class ValueTypeOtherVisibilityConverter : IValueConverter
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
                        return Visibility.Visible;

                    case SettingsValueType.Bool:
                        return Visibility.Hidden;

                    case SettingsValueType.Password:
                        return Visibility.Hidden;

                    case SettingsValueType.Nummer:
                        return Visibility.Visible;

                    case SettingsValueType.Integer:
                        return Visibility.Visible;
                
                }
            }

            // Reached when the source is not a SettingsValueType, for example null from an unset
            // source, or holds an enum value outside the five cases.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding back always throws, so only one-way bindings can use this converter.
            throw new NotImplementedException();
        }

        #endregion
    }
}
