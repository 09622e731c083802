/*
 * Turns a torrent group enum value into a WPF icon for data binding, picking one of five bitmaps
 * from the project resources and converting it to an ImageSource on each call. Convert answers
 * only when the binding asks for an ImageSource and the value is a TorrentGroupsType; everything
 * else yields null. Conversion is one-way, since ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using uTorrentNetClient.ModelDesign.Helper;
using uTorrentNetClient.ModelDesign.Properties;

namespace uTorrentNetClient.ModelDesign.Converter
{
    [ValueConversion(typeof(TorrentGroupsType), typeof(ImageSource))]
    public class GroupImageDisplayConverter:IValueConverter
    {
        /// <summary>
        /// Enum values outside the five listed cases fall out of the switch and reach the final
        /// null, so a new group type shows no icon until a case is added here.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The match is exact: Image.Source is typed ImageSource, so it passes, while any other
            // target type, even a related one, gets null.
            if (targetType != typeof(ImageSource))
                return null;

            if (value is TorrentGroupsType)
            {
                TorrentGroupsType status = (TorrentGroupsType)value;
                switch (status)
                {
                    case TorrentGroupsType.All:
                        return BitmapToImageSource(Resources.all);
                    case TorrentGroupsType.Downloading:
                        return BitmapToImageSource(Resources.down);
                    case TorrentGroupsType.Ready:
                        return BitmapToImageSource(Resources.ready);
                    case TorrentGroupsType.Aktive:
                        return BitmapToImageSource(Resources.aktiv);
                    case TorrentGroupsType.NoAktive:
                        return BitmapToImageSource(Resources.inaktiv);
                }
            }


            return null;


        }

        /// <summary>
        /// Converts a GDI+ bitmap to a WPF image source through an HBITMAP handle; each call
        /// creates a new handle, deleted once copied, and a new image, so the result is not cached
        /// between calls.
        /// </summary>
        private ImageSource BitmapToImageSource(System.Drawing.Bitmap InputBitmap)
        {
            IntPtr hBitmap = InputBitmap.GetHbitmap();
            try
            {
                // CreateBitmapSourceFromHBitmap copies the pixels out of the handle, so freeing
                // the handle in finally does not affect the returned image; without that finally
                // each conversion would leave one GDI handle behind.
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                                                                                        System.Windows.Int32Rect.Empty,
                                                                                        System.Windows.Media.Imaging.
                                                                                            BitmapSizeOptions.
                                                                                            FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          throw new NotImplementedException();
        }
    }
}
