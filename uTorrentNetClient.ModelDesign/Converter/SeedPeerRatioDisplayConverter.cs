/*
 * Formats a decimal seed-to-peer ratio as text for one-way WPF bindings, and shows
 * Decimal.MaxValue as an infinity sign.
 */
using System;
using System.Windows.Data;

namespace uTorrentNetClient.ModelDesign.Converter
{
   [ValueConversion(typeof(decimal), typeof(string))]
   public class SeedPeerRatioDisplayConverter : IValueConverter
   {
      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         if (targetType != typeof(string))
            return null;

         if (value is Decimal)
         {
            Decimal ratio = (Decimal)value;
            // Decimal.MaxValue works as the marker for an unbounded ratio, so it is shown as a
            // symbol rather than a number.
            if (ratio == Decimal.MaxValue)
            {
               return "∞";
            }
            else
               return ratio.ToString("0.000");
         }


         return null;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         throw new NotSupportedException();
      }

      #endregion
   }
} 
