/*
 * Formats a TimeSpan as short text with at most two units, picked by size, and shows infinity for
 * TimeSpan.MaxValue. Non-TimeSpan values and non-String targets give null.
 */
using System;
using System.Windows.Data;

namespace uTorrentNetClient.ModelDesign.Converter
{
    [ValueConversion(typeof(TimeSpan), typeof(String))]
    public class TimeSpanDisplayConverter :IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           

            if (targetType != typeof(String))
                return null;


            if (value is TimeSpan)
            {
                TimeSpan ts = (TimeSpan) value;
                // MaxValue is tested first; otherwise its huge day count would go through the year
                // branch.
                if(ts==TimeSpan.MaxValue)
                    return "∞";
                // Branches run from the largest unit down. For example, 400 days gives 1y 5w
                // (400/365=1, 35/7=5); 20 days gives 2w 6d; 30 hours gives 1d 6h; 90 minutes gives
                // 1h 30m; 75 seconds gives 1m 15s; and anything under one second gives 0s.
                if (ts.TotalDays > 365)
                    return String.Format("{0}y {1}w",ts.Days/365,(ts.Days%365)/7);
                if(ts.TotalDays>=15)
                    return String.Format("{0}w {1}d",ts.Days/7,ts.Days%7);
                if (ts.TotalHours >= 24)
                    return String.Format("{0}d {1}h", ts.Days, ts.Hours);
                if (ts.TotalHours >= 1)
                    return String.Format("{0}h {1}m", ts.Hours, ts.Minutes);
                if (ts.TotalMinutes >= 1)
                    return String.Format("{0}m {1}s", ts.Minutes, ts.Seconds);                   
                return String.Format("{0}s", ts.Seconds);

            }
            return null;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          throw new NotImplementedException();
        }
}
}
