/*
 * Polls the torrent client in an endless loop, extracting the archives of each torrent not yet
 * handled and remembering handled torrents in an XML memory file. Each pass loads that file if it
 * exists, walks the current torrents, skips hashes already listed, extracts matching archives into
 * folders next to them, records the torrent, removes entries whose hash the client no longer
 * reports and saves the list. Setting End stops the loop after the current pass and its sleep.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using SZipHandler.Entities;
using System.Xml.Serialization;

namespace SZipHandler
{
    public class Worker
    {
        private ConfigReader _configReader;
        private Logger _logger;
        private uTorrentConnector _uTorrentConnector;
        private FileHelper _fileHelper;
        private SzRun _szRun;

        public Worker()
        {
            _configReader = new ConfigReader();
            _logger = new Logger(_configReader.LogPath, _configReader.LoggingStatus);
            _uTorrentConnector = new uTorrentConnector(_configReader.Server,
                _configReader.Port,
                _configReader.User,
                _configReader.Password,
                _configReader.DownloadFolderPropKey);
            _fileHelper = new FileHelper();
            _szRun = new SzRun(_configReader.ExePath);
            this.End = false;
            _logger.Log(LogStatus.INFO, string.Format("Init Worker!"));
        }

        /// <summary>
        /// Checked once per loop iteration; setting it from another thread stops Work.
        /// </summary>
        public bool End { get; set; }

        public void Work()
        {
            _logger.Log(LogStatus.INFO, string.Format("Start Work!"));
            // Starts empty, so a first run without a memory file treats every torrent as new.
            List<DoneJobs> doneJobList = new List<DoneJobs>();

            while (!End)
            {
                try
                {
                    if (File.Exists(_configReader.MemoryFilePath))
                    {
                        _logger.Log(LogStatus.DEBUG, $"Load Memory-File: {_configReader.MemoryFilePath}");
                        // Replaces the in-memory list on each pass, so the file decides what
                        // counts as done whenever it exists.
                        doneJobList = JobHandler.LoadFromXML<List<DoneJobs>>(_configReader.MemoryFilePath);
                    }

                    // Hashes seen in this pass; used afterwards to forget jobs for torrents gone
                    // from the client.
                    List<string> usedHashList = new List<string>();

                    _logger.Log(LogStatus.DEBUG, $"Get Torrents");
                    foreach (TorrentFilesHelper filesHelper in _uTorrentConnector.GetTorrentFiles())
                    {
                        usedHashList.Add(filesHelper.Hash);

                        if (doneJobList
                            .Where(x => x.Hash == filesHelper.Hash)
                            .ToList()
                            .Count > 0)
                        {
                            continue;
                        }

                        // Names are filtered by extension first and then resolved to full paths;
                        // names not found on disk are dropped.
                        string[] matchFiles = _fileHelper.GetFilesFromArray(filesHelper.Files, _configReader.Format);
                        string[] files = _fileHelper.GetFiles(filesHelper.Folder, matchFiles);

                        foreach (string file in files)
                        {
                            _logger.Log(LogStatus.INFO, $"Start File '{file}'");
                            string newFolder = _fileHelper.GetSubFolderForExtract(file);
                            if (string.IsNullOrEmpty(newFolder))
                            {
                                _logger.Log(LogStatus.WARNING, $"OutFolder is null");
                                continue;
                            }
                            _logger.Log(LogStatus.INFO, $"File extract '{file}' to '{newFolder}'");
                            string ret = _szRun.RunProcess(file, newFolder);
                            _logger.Log(LogStatus.INFO, $"Extract Status: {ret}");
                        }
                        // The job is recorded whether or not any archive was found or extracted,
                        // so the torrent is not examined again while the client still lists it.
                        _logger.Log(LogStatus.DEBUG, $"Add Job to DoneList '{filesHelper.Name}' | '{filesHelper.Hash}'");
                        doneJobList.Add(new DoneJobs()
                        {
                            Hash = filesHelper.Hash,
                            Name = filesHelper.Name,
                            RunTime = DateTime.Now
                        });
                    }

                    _logger.Log(LogStatus.DEBUG, $"Clear Memory-List");
                    List<int> removeIndex = new List<int>();
                    foreach (DoneJobs job in doneJobList)
                    {
                        if (usedHashList
                            .Where(x => x == job.Hash)
                            .ToList()
                            .Count > 0)
                        {
                            continue;
                        }
                        removeIndex.Add(doneJobList.IndexOf(job));
                    }
                    // Removing from the highest index down keeps the remaining indices valid; for
                    // example, removing 3 before 1 leaves index 1 pointing at the same job.
                    foreach (int value in removeIndex.OrderByDescending(x => x))
                    {
                        doneJobList.RemoveAt(value);
                    }
                    _logger.Log(LogStatus.DEBUG, $"Save Memory-File: {_configReader.MemoryFilePath}");
                    JobHandler.SaveToXML(doneJobList, _configReader.MemoryFilePath);
                }
                catch (Exception e)
                {
                    // An exception skips the save; if the memory file exists, the next pass
                    // reloads it, so torrents recorded in the failed pass are handled again.
                    try
                    {
                        _logger.Log(e);
                    }
                    catch
                    {

                    }
                }
                _logger.Log(LogStatus.DEBUG, $"Thread Sleep {_configReader.SleepInSec} Sec");
                // The sleep also runs after a failed pass, so repeated errors do not become a busy
                // loop.
                Thread.Sleep(TimeSpan.FromSeconds(_configReader.SleepInSec));
            }
            _logger.Log(LogStatus.INFO, $"End Work!");
        }


    }
}
