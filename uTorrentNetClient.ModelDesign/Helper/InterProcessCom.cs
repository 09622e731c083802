/*
 * Plain holder for two strings, App and File, which the constructor fills and which are both
 * publicly settable.
 */
namespace uTorrentNetClient.ModelDesign.Helper
{
    public class InterProcessCom
    {
        public InterProcessCom(string app, string file)
        {
            App = app;
            File = file;
        }

        public string App { get; set; }
        public string File { get; set; }
    }
}
