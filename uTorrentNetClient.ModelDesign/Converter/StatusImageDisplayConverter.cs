/*
 * Maps a torrent's simple status to its status icon for WPF binding, loading the bitmap from
 * project resources and converting it to an ImageSource on every call. Convert serves only
 * ImageSource targets and TorrentSimpleStatus values, returning null otherwise; ConvertBack
 * throws, so bindings must be one-way. The bitmap conversion and GDI cleanup follow the same
 * pattern as the group icon converter.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Cleverscape.UTorrentClient.WebClient;
using uTorrentNetClient.ModelDesign.Properties;

namespace uTorrentNetClient.ModelDesign.Converter
{
    [ValueConversion(typeof(TorrentSimpleStatus), typeof(ImageSource))]
    public class StatusImageDisplayConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(ImageSource))
                return null;

            if (value is TorrentSimpleStatus)
            {
                TorrentSimpleStatus status = (TorrentSimpleStatus)value;
                // Three statuses share the error icon: Checking, Error and Unknown all return
                // Status5Error, so the icon alone does not tell them apart. The other seven each
                // have their own image; for example, Active shows the downloading icon and
                // QueuedSeed the queued-seeding one.
                switch (status)
                {
                    case TorrentSimpleStatus.Queued:
                        return BitmapToImageSource(Resources.Status7DownloadQueued);
                    case TorrentSimpleStatus.Active:
                        return BitmapToImageSource(Resources.Status1Downloading);
                    case TorrentSimpleStatus.Checking:
                        return BitmapToImageSource(Resources.Status5Error);
                    case TorrentSimpleStatus.InActiveIncomplete:
                        return BitmapToImageSource(Resources.Status3InactiveIncomplete);
                    case TorrentSimpleStatus.QueuedSeed:
                        return BitmapToImageSource(Resources.Status8SeedingQueued);
                    case TorrentSimpleStatus.Seeding:
                        return BitmapToImageSource(Resources.Status2Seeding);
                    case TorrentSimpleStatus.Error:
                        return BitmapToImageSource(Resources.Status5Error);
                    case TorrentSimpleStatus.Finished:
                        return BitmapToImageSource(Resources.Status6Finished);
                    case TorrentSimpleStatus.Paused:
                        return BitmapToImageSource(Resources.Status4Paused);
                    case TorrentSimpleStatus.Unknown:
                        return BitmapToImageSource(Resources.Status5Error);
                }
            }


            // Reached for a non-status value, for null, or for an enum member missing from the
            // switch.
            return null;


        }

        /// <summary>
        /// Creates a new HBITMAP, deleted once copied, and a new image source on every conversion,
        /// so icons are rebuilt each time the binding updates.
        /// </summary>
        private ImageSource BitmapToImageSource(System.Drawing.Bitmap InputBitmap)
        {
            IntPtr hBitmap = InputBitmap.GetHbitmap();
            try
            {
                // The handle's pixels are copied into a new BitmapSource, which is why the handle
                // can be freed in finally right afterwards; skipping DeleteObject would leak one
                // GDI object per converted icon.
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

        /// <summary>
        /// Win32 call that frees the GDI bitmap handle made by GetHbitmap; the caller ignores its
        /// bool result.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          throw new NotImplementedException();
        }
}
}
