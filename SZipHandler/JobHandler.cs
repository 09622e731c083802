/*
 * Serializes objects to and from XML files with XmlSerializer; Worker uses it to keep its done-job
 * list between passes.
 */
using System.IO;
using System.Xml.Serialization;

namespace SZipHandler
{
    public static class JobHandler
    {
        public static void SaveToXML<T>(T o, string filePath)
        {
            // The delete matters because OpenOrCreate does not truncate, so shorter XML would
            // leave old bytes at the end.
            if (File.Exists(filePath))
                File.Delete(filePath);
            using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(fs, o);
                fs.Close();
            }
        }

        public static T LoadFromXML<T>(string filePath)
        {
            // FileMode.Open throws when the file is absent, so callers check that it exists first.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                T o = (T)xmlSerializer.Deserialize(fs);
                fs.Close();
                return o;
            }
        }
    }
}
