using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Cleverscape.UTorrentClient.WebClient;
using UTorrentStandIn;
using Xunit;

// The client tests share the settings folder that the test assembly's App.config names.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace uTorrentNet.Tests
{
    /// <summary>
    /// A stand-in server on a free port with its own download folder, and the .torrent files the
    /// tests add to it.
    /// </summary>
    public sealed class ServerScope : IDisposable
    {
        public const string User = "admin";
        public const string Password = "secret";

        public ServerScope()
        {
            Folder = Path.Combine(Path.GetTempPath(), "utn-" + Guid.NewGuid().ToString("N"));
            Downloads = Directory.CreateDirectory(Path.Combine(Folder, "downloads")).FullName;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Restart();
        }

        public string Folder { get; private set; }
        public string Downloads { get; private set; }
        public int Port { get; private set; }
        public StandInServer Server { get; private set; }

        /// <summary>
        /// A new server on the same port and folder, as after a restart of uTorrent.
        /// </summary>
        public void Restart()
        {
            Server = new StandInServer(Port, Downloads, User, Password);
            Server.Start();
        }

        public UTorrentWebClient Connect()
        {
            return new UTorrentWebClient("127.0.0.1:" + Port, User, Password, 10);
        }

        /// <summary>
        /// Writes a .torrent of the given files; one file makes a single-file torrent.
        /// </summary>
        public string WriteTorrent(string name, params long[] fileLengths)
        {
            string info = fileLengths.Length == 1
                ? "d6:lengthi" + fileLengths[0] + "e"
                : "d5:filesl" + string.Concat(fileLengths.Select((x, i) => "d6:lengthi" + x + "e4:pathl" + Text("f" + i + ".bin") + "ee")) + "e";
            info += "4:name" + Text(name) + "12:piece lengthi16384e6:pieces0:e";
            string file = Path.Combine(Folder, name + ".torrent");
            File.WriteAllText(file, "d8:announce" + Text("http://tracker.test/announce") + "4:info" + info + "e", Encoding.ASCII);
            return file;
        }

        /// <summary>
        /// Adds the torrent and returns it as the server lists it.
        /// </summary>
        public Torrent Add(string torrentFile)
        {
            using (UTorrentWebClient client = Connect())
            {
                client.AddTorrent(torrentFile);
                return client.Torrents.Last();
            }
        }

        public void Dispose()
        {
            Server.Dispose();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }

        private static string Text(string value)
        {
            return value.Length + ":" + value;
        }
    }
}
