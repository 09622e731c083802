// This file is part of a stand-in for the uTorrent program's Web UI, written for this project's tests
// and README; it is not the real uTorrent program.
using System;
using System.Globalization;
using System.Threading;

namespace UTorrentStandIn
{
    /// <summary>
    /// Runs the stand-in uTorrent Web UI server: UTorrentStandIn.exe PORT DOWNLOADFOLDER USER PASSWORD.
    /// </summary>
    public static class Program
    {
        #region Methods

        /// <summary>
        /// Parses the arguments and serves until the process is killed.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 4 || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out int port)
                || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("Usage: UTorrentStandIn.exe PORT DOWNLOADFOLDER USER PASSWORD");
                return 2;
            }
            using (StandInServer server = new StandInServer(port, args[1], args[2], args[3]))
            {
                server.Start();
                Console.WriteLine("uTorrent stand-in listening on " + server.BaseAddress + ", download folder " + server.DownloadFolder);
                Console.Out.Flush();
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        #endregion
    }
}
