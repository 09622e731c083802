/*
 * Shared static list of start-up files. The getter creates an empty list whenever the field is
 * null, so File never returns null.
 */
using System.Collections.Generic;

namespace uTorrentNetClient.ModelDesign.Helper
{
public static class StartupFile
{
    private static List<string> _file;
    /// <summary>
    /// Mit dem Programm gestartete Datein
    /// </summary>
    public static List<string> File
    {
        get
        {
            if (_file == null)
                _file = new List<string>();
            return _file;
        }
        set
        {
            _file = value;
        }
    }
}
}
