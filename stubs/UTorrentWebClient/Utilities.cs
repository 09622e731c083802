// Stand-in for the uTorrent Web UI client library that the project was built against: only the
// members that the project calls, written for this project. See README.md.
using System;
using System.Globalization;

namespace Cleverscape.UTorrentClient.WebClient
{
    /// <summary>
    /// Formats byte counts for display, such as "0 B", "1.5 kB" or "2.0 MB/s".
    /// </summary>
    public static class Utilities
    {
        #region Types

        /// <summary>
        /// PerSecond gives a readable speed; KiloBytes gives the count in kilobytes.
        /// </summary>
        public enum FileSizeFormat
        {
            PerSecond,
            KiloBytes
        }

        #endregion

        #region Methods

        /// <summary>
        /// Scales the count by 1024 to the largest fitting prefix; zero gives an empty text unless
        /// showZero is set.
        /// </summary>
        public static string FormatFileSize(long bytes, bool showZero, string unit)
        {
            if (bytes == 0 && !showZero)
                return string.Empty;
            string[] prefixes = { "", "k", "M", "G", "T" };
            double size = bytes;
            int prefix = 0;
            while (Math.Abs(size) >= 1024 && prefix < prefixes.Length - 1)
            {
                size /= 1024;
                prefix++;
            }
            if (prefix == 0)
                return string.Format(CultureInfo.InvariantCulture, "{0} {1}", bytes, unit);
            return string.Format(CultureInfo.InvariantCulture, "{0:0.0} {1}{2}", size, prefixes[prefix], unit);
        }

        public static string FormatFileSize(long bytes, FileSizeFormat format)
        {
            if (format == FileSizeFormat.KiloBytes)
                return string.Format(CultureInfo.InvariantCulture, "{0:0.0} kB", bytes / 1024.0);
            return FormatFileSize(bytes, true, "B/s");
        }

        #endregion
    }
}
