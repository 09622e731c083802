/*
 * Plain container for one settings group: its name, position, a FromApp flag and its settings. The
 * constructor starts with an empty list and FromApp false, so Settings is non-null until it is
 * replaced.
 */
using System.Collections.Generic;

namespace uTorrentNetClient.ModelDesign.Helper
{
    public class SettingsGroupHelper
    {
        public SettingsGroupHelper()
        {
            Settings=new List<SettingsHelper>();
            FromApp = false;
        } 

        public string Group { get; set; }
        public int Position { get; set; }
        public bool FromApp { get; set; }
        public List<SettingsHelper> Settings { get; set; }
    }
}
