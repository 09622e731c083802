using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Cleverscape.UTorrentClient.WebClient;
using SZipHandler;
using SZipHandler.Entities;
using Xunit;

namespace uTorrentNet.Tests
{
    /// <summary>
    /// Runs SZipHandler.Worker as SZipConsole does, on a thread of its own, in an application
    /// domain whose App.config points it at a stand-in server.
    /// </summary>
    public class WorkerHost : MarshalByRefObject
    {
        /// <summary>
        /// Start sets these fields and Stop uses them, so each host must be started before it is
        /// stopped.
        /// </summary>
        private Worker _worker;
        private Thread _thread;

        public void Start()
        {
            _worker = new Worker();
            _thread = new Thread(_worker.Work);
            _thread.Start();
        }

        public void Stop()
        {
            _worker.End = true;
            // Join blocks until Work returns, so the worker's thread is finished before runWorker
            // reads the log a last time and unloads the domain.
            _thread.Join();
        }
    }

    public class SZipHandlerTests
    {
        #region Worker

        [Fact]
        public void Worker_ExtractsAFinishedTorrentsArchiveBesideIt_AndRemembersIt()
        {
            using (ServerScope server = new ServerScope())
            {
                Torrent torrent = addFinishedArchive(server);
                // The worker runs until it has logged "Save Memory-File" once, so the extraction
                // and the memory save are done before the asserts.
                string log = runWorker(server, "Save Memory-File", 1);

                Assert.Equal("hello", File.ReadAllText(Path.Combine(server.Downloads, "movie", "inner.txt")));
                Assert.Contains(torrent.Hash, File.ReadAllText(memoryFile(server)));
                Assert.Contains("Extract Status", log);
            }
        }

        [Fact]
        public void Worker_SkipsAHandledTorrent_AndPrunesTorrentsGoneFromTheServer()
        {
            using (ServerScope server = new ServerScope())
            {
                Torrent torrent = addFinishedArchive(server);
                // The memory file is seeded with the real torrent and a "GONE" hash that the
                // server never lists, before the worker starts.
                JobHandler.SaveToXML(new List<DoneJobs>
                {
                    new DoneJobs { Hash = torrent.Hash, Name = torrent.Name },
                    new DoneJobs { Hash = "GONE", Name = "gone" }
                }, memoryFile(server));

                runWorker(server, "Save Memory-File", 1);

                Assert.False(Directory.Exists(Path.Combine(server.Downloads, "movie")));
                List<DoneJobs> memory = JobHandler.LoadFromXML<List<DoneJobs>>(memoryFile(server));
                // Only the listed torrent's hash remains, and the missing movie folder shows that
                // the worker did not extract an already handled torrent.
                Assert.Equal(new[] { torrent.Hash }, memory.Select(x => x.Hash));
            }
        }

        [Fact]
        public void Worker_WritesOnlyListedLevels_AndRetriesAnUnknownDownloadFolderKey()
        {
            using (ServerScope server = new ServerScope())
            {
                server.Add(server.WriteTorrent("pending.zip", 10));
                // The overrides come in key and value pairs: the log level is only ERROR and the
                // folder key names no setting. Waiting for the message twice shows that the worker
                // tries again after the first miss.
                string log = runWorker(server, "DownloadFolderPropKey not found!", 2,
                    "LoggingStatus", "ERROR", "DownloadFolderPropKey", "no_such_setting");

                Assert.DoesNotContain("[INFO]", log);
                Assert.DoesNotContain("[DEBUG]", log);
            }
        }

        [Fact]
        public void Worker_ReportsAMissing7ZipInTheLog()
        {
            using (ServerScope server = new ServerScope())
            {
                addFinishedArchive(server);
                // ExePath points at a file that does not exist, so the worker logs this and
                // nothing is extracted.
                string log = runWorker(server, "Extract Status", 1, "ExePath", "/no/such/7z");

                Assert.Contains("Application not Exists (/no/such/7z)", log);
                Assert.False(Directory.Exists(Path.Combine(server.Downloads, "movie")));
            }
        }

        #endregion

        #region Files and 7-Zip

        [Fact]
        public void FileHelper_FindsArchivesInTheDownloadFolderOrOneFolderDeep()
        {
            using (ServerScope server = new ServerScope())
            {
                string deep = Directory.CreateDirectory(Path.Combine(server.Downloads, "pack")).FullName;
                File.WriteAllText(Path.Combine(deep, "a.rar"), "a");
                File.WriteAllText(Path.Combine(server.Downloads, "b.zip"), "b");
                FileHelper helper = new FileHelper();

                // a.rar sits one folder below Downloads and is still found, while missing.rar
                // matches nothing and adds no entry.
                Assert.Equal(new[] { Path.Combine(deep, "a.rar") }, helper.GetFiles(server.Downloads, new[] { "a.rar", "missing.rar" }));
                Assert.Equal(new[] { Path.Combine(server.Downloads, "b.zip") }, helper.GetFiles(server.Downloads, new[] { "b.zip" }));
                Assert.Empty(helper.GetFiles(server.Downloads, new[] { "nowhere.zip" }));
                // The extract folder is the archive path without its extension, beside the
                // archive.
                Assert.Equal(Path.Combine(deep, "a"), helper.GetSubFolderForExtract(Path.Combine(deep, "a.rar")));
            }
        }

        [Fact]
        public void FileHelper_MatchesExtensionsWhateverTheirCase_WithSpacesTrimmed()
        {
            // Splitting " .zip, .RAR " gives " .zip" and " .RAR ", so this match needs trimming
            // and a comparison that ignores case. c.txt has neither extension.
            string[] matches = new FileHelper().GetFilesFromArray(new[] { "A.ZIP", "b.rar", "c.txt" }, " .zip, .RAR ".Split(','));

            Assert.Equal(new[] { "A.ZIP", "b.rar" }, matches);
        }

        [Fact]
        public void SzRun_ReportsAMissingArchive()
        {
            Assert.Equal("Archive not Exists (/no/such.zip)", new SzRun("/usr/bin/7z").RunProcess("/no/such.zip", "/tmp/out"));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// An archive in the download folder and its torrent, complete and stopped: Finished.
        /// </summary>
        private static Torrent addFinishedArchive(ServerScope server)
        {
            string archive = Path.Combine(server.Downloads, "movie.zip");
            // The writer is disposed before the zip, and disposing the zip completes the archive
            // file. Only then is the length read below its final size.
            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("inner.txt").Open()))
                writer.Write("hello");
            // The torrent's single file has the archive's name and exact length.
            Torrent torrent = server.Add(server.WriteTorrent("movie.zip", new FileInfo(archive).Length));
            using (UTorrentWebClient client = server.Connect())
            {
                // Stopping the torrent is what makes it list as Finished, which the assert checks
                // before any test relies on it.
                client.TorrentStop(torrent);
                Assert.Equal(TorrentSimpleStatus.Finished, client.Torrents.Single().SimpleStatus);
            }
            return torrent;
        }

        private static string memoryFile(ServerScope server)
        {
            return Path.Combine(server.Folder, "memory.xml");
        }

        /// <summary>
        /// Starts the worker with an App.config for the server, overridden by the key and value
        /// pairs given, and ends it once the log holds the text the given number of times.
        /// </summary>
        private static string runWorker(ServerScope server, string logText, int times, params string[] overrides)
        {
            // The log folder lies under server.Folder, so ServerScope.Dispose deletes it with
            // everything else.
            string logFolder = Directory.CreateDirectory(Path.Combine(server.Folder, "log")).FullName;
            Dictionary<string, string> settings = new Dictionary<string, string>
            {
                { "Server", "127.0.0.1" }, { "Port", server.Port.ToString() },
                { "User", ServerScope.User }, { "Password", ServerScope.Password },
                { "DownloadFolderPropKey", "dir_active_download" }, { "Format", ".zip,.rar" },
                { "ExePath", "/usr/bin/7z" }, { "LogPath", logFolder }, { "MemoryFilePath", memoryFile(server) },
                { "LoggingStatus", "DEBUG,INFO,WARNING,ERROR" }, { "SleepInSec", "1" }
            };
            // Each pair replaces a default, for example ("ExePath", "/no/such/7z") in place of
            // "/usr/bin/7z".
            for (int i = 0; i < overrides.Length; i += 2)
                settings[overrides[i]] = overrides[i + 1];
            string config = Path.Combine(server.Folder, "worker.config");
            File.WriteAllText(config, "<configuration><appSettings>"
                + string.Concat(settings.Select(x => "<add key=\"" + x.Key + "\" value=\"" + x.Value + "\"/>"))
                + "</appSettings></configuration>");

            // The new domain shares the test's base directory so it can load this assembly and
            // SZipHandler. ConfigurationFile makes its appSettings come from worker.config.
            AppDomain domain = AppDomain.CreateDomain("worker", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = config
            });
            try
            {
                WorkerHost host = (WorkerHost)domain.CreateInstanceAndUnwrap(typeof(WorkerHost).Assembly.FullName, typeof(WorkerHost).FullName);
                host.Start();
                // The log is every .log file in the folder, joined in the order GetFiles returns
                // them and reread on each call.
                Func<string> log = () => string.Concat(Directory.GetFiles(logFolder, "*.log").Select(readShared));
                DateTime end = DateTime.Now.AddSeconds(30);
                // The loop polls every 100 ms and ends after 30 seconds even if the text never
                // reaches the count.
                while (countOf(log(), logText) < times && DateTime.Now < end)
                    Thread.Sleep(100);
                host.Stop();
                // When the count is still short, the assert fails with the whole log as its
                // message.
                Assert.True(countOf(log(), logText) >= times, log());
                return log();
            }
            finally
            {
                // Unloading in finally also runs when an assert fails, so no worker domain is left
                // behind after the test.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Reads a log; while the worker is writing it, it reads as empty.
        /// </summary>
        private static string readShared(string file)
        {
            try
            {
                // The log is read as UTF-16. When the worker holds the file open, the IOException
                // gives an empty string and the polling loop simply tries again.
                return File.ReadAllText(file, Encoding.Unicode);
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }

        private static int countOf(string text, string part)
        {
            // Each match removed shortens the text by part.Length. For example, "abab" with "ab"
            // gives (4 - 0) / 2 = 2 matches that don't overlap.
            return (text.Length - text.Replace(part, string.Empty).Length) / part.Length;
        }

        #endregion
    }
}
