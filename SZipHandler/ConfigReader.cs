/*
 * Exposes the appSettings entries the service runs on: the torrent client's address and
 * credentials, the archive extensions, the extractor path, the log and memory-file paths and the
 * polling delay. Each property reads the configuration on every access, so no value is cached in
 * this class.
 */
using System.Configuration;

namespace SZipHandler
{
    public class ConfigReader
    {
        /// <summary>
        /// The comma-separated list is split without trimming; GetFilesFromArray trims each
        /// extension itself.
        /// </summary>
        public string[] Format
        {
            get { return ConfigurationManager.AppSettings["Format"].Split(','); }
        }

        public string Server
        {
            get { return ConfigurationManager.AppSettings["Server"]; }
        }

        public int Port
        {
            get
            {
                int port = 0;
                // A missing or unparsable value leaves port at 0, since TryParse writes 0 to its
                // out parameter on failure.
                int.TryParse(ConfigurationManager.AppSettings["Port"], out port);
                return port;
            }
        }

        public string User
        {
            get { return ConfigurationManager.AppSettings["User"]; }
        }

        public string Password
        {
            get { return ConfigurationManager.AppSettings["Password"]; }
        }

        public string DownloadFolderPropKey
        {
            get { return ConfigurationManager.AppSettings["DownloadFolderPropKey"]; }
        }

        public string LogPath
        {
            get { return ConfigurationManager.AppSettings["LogPath"]; }
        }

        public int SleepInSec
        {
            get
            {
                int sleepTime = 1;
                int.TryParse(ConfigurationManager.AppSettings["SleepInSec"], out sleepTime);
                return sleepTime;
            }
        }

        public string ExePath
        {
            get { return ConfigurationManager.AppSettings["ExePath"]; }
        }

        public string MemoryFilePath
        {
            get { return ConfigurationManager.AppSettings["MemoryFilePath"]; }
        }

        /// <summary>
        /// Logger matches these entries against level names exactly, so a space after a comma stops
        /// that level from matching.
        /// </summary>
        public string[] LoggingStatus
        {
            get { return ConfigurationManager.AppSettings["LoggingStatus"].Split(','); }
        }
    }
}
