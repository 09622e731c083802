/*
 * Holds one log entry whose type, message and creation time are fixed when it is constructed.
 */
using System;

namespace uTorrentNetClient.ModelDesign.Helper
{
    /// <summary>
    /// The protokoll helper.
    /// </summary>
    public class ProtokollHelper
    {
        public ProtokollHelper(ProtokollHelperType type, string message)
        {
            Type = type;
            // This is local time, not UTC.
            Date = DateTime.Now;
            Message = message;
        }

        public ProtokollHelperType Type { get; private set; }

        public DateTime Date { get; private set; }

        public string Message { get; private set; }
    }
}
