/*
 * Turns a bool into display text for one-way WPF bindings: true gives "Ja", false gives "Nein",
 * and anything else gives null.
 */
using System;
using System.Windows.Data;

namespace uTorrentNetClient.ModelDesign.Converter
{
   [ValueConversion(typeof(bool), typeof(string))]
   public class BoolDisplayConverter : IValueConverter
   {
      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // A binding that asks for any type other than string gets null instead of text.
         if (targetType != typeof(string))
            return null;

         if (value is bool)
            if ((bool)value)
               return "Ja";
            else
               return "Nein";

         return null;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // Converting back is not supported, so this converter only suits one-way bindings.
         throw new NotSupportedException();
      }

      #endregion

   }
}
