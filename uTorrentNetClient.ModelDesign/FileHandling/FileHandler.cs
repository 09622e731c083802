/*
 * Static helpers that write any object as XML with XmlSerializer and read it back. Saving creates
 * a missing folder and replaces an existing file. Loading reads through an XmlReader that
 * prohibits DTDs and resolves no external resources. Loading uses FileMode.Open, so a missing file
 * throws; FileExists can be checked first.
 */
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace uTorrentNetClient.ModelDesign.FileHandling
{
    /// <summary>
    /// Klasse für alle Datei-Aktionen
    /// </summary>
    public class FileHandler
    {
        public static void SaveToXML<T>(T o, string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            if (!fileInfo.Directory.Exists)
                fileInfo.Directory.Create();

            // The old file is deleted first because OpenOrCreate does not truncate, so a shorter
            // new document would otherwise leave trailing bytes of the previous one.
            if (fileInfo.Exists)
                fileInfo.Delete();

            using (FileStream s = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(s, o);
                s.Close();
            }
        }

        public static T LoadFromXML<T>(string filePath)
        {
            using (FileStream s = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // With Prohibit, a document that contains a DTD throws instead of having its
                // entities expanded.
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(s, readerSettings))
                {
                    T o = (T)serializer.Deserialize(reader);
                    s.Close();
                    return o;
                }
            }
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }
    }
}
