/*
 * Record of a torrent already handled, kept by Worker in the memory file.
 */
using System;

namespace SZipHandler.Entities
{
    public class DoneJobs
    {
        public string Hash { get; set; }
        public string Name { get; set; }
        public DateTime RunTime { get; set; }
    }
}
