/*
 * Immutable speed sample: a time, a raw speed and its text, formatted once as per-second by the
 * web client's Utilities.FormatFileSize. The one-argument constructor stamps the local current
 * time, while the other takes a supplied time.
 */
using System;
using Cleverscape.UTorrentClient.WebClient;

namespace uTorrentNetClient.ModelDesign.Helper
{
    public class  SpeedHelper
    {
        public SpeedHelper(long speed)
        {
            Time = DateTime.Now;
            Speed = speed;
            SpeedS = Utilities.FormatFileSize(speed, Utilities.FileSizeFormat.PerSecond);

        }

        public SpeedHelper(DateTime time, long speed)
        {
            Time = time;
            Speed = speed;
            SpeedS = Utilities.FormatFileSize(speed, Utilities.FileSizeFormat.PerSecond);
        }

        public DateTime Time { get; private set; }
        public long Speed { get; private set; }
        public String SpeedS { get; private set; }
    }
}
