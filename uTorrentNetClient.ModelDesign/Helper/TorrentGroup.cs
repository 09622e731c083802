/*
 * Holds a torrent group's type, name, sort number and simple states; SimpleStates starts as an
 * empty list rather than null, so states can be added right away.
 */
using System.Collections.Generic;
using Cleverscape.UTorrentClient.WebClient;

namespace uTorrentNetClient.ModelDesign.Helper
{
    public class TorrentGroup
    {
        public TorrentGroup()
        {
            SimpleStates = new List<TorrentSimpleStatus>();
        }


        public TorrentGroupsType GroupType { get; set; }
        public string Name { get; set; }
        public int SortNumber { get; set; }
        public List<TorrentSimpleStatus> SimpleStates { get; set; }
    }
}
