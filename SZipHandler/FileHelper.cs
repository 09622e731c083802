using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SZipHandler
{
    public class FileHelper
    {
        public string[] GetFiles(string downloadPath, string[] files)
        {
            List<string> ret = new List<string>();
            if (files.Length <= 0)
                return ret.ToArray();
            DirectoryInfo directory = new DirectoryInfo(downloadPath);

            string fileFolder = string.Empty;
            // The first name decides the folder: the download path itself, or else the first
            // immediate subfolder that holds it, with deeper levels not searched. For example,
            // with files ["a.rar"], if Dl\a.rar is missing but Dl\Show\a.rar exists, every name is
            // then looked up in Dl\Show.
            string file = Path.Combine(directory.FullName, files[0]);
            if (File.Exists(file))
            {
                fileFolder = directory.FullName;
            }
            else
            {
                foreach (DirectoryInfo subFolder in directory.GetDirectories())
                {
                    string subFile = Path.Combine(subFolder.FullName, files[0]);
                    if (File.Exists(subFile))
                    {
                        fileFolder = subFolder.FullName;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(fileFolder))
                return ret.ToArray();

            foreach (string fileToExtract in files)
            {
                string fileToExtractFull = Path.Combine(fileFolder, fileToExtract);
                if (File.Exists(fileToExtractFull))
                    ret.Add(fileToExtractFull);
            }

            return ret.ToArray();
        }

        public string[] GetFilesFromArray(string[] fileNames, string[] extensions)
        {
            List<string> retList = new List<string>();
            if (fileNames.Length <= 0)
                return retList.ToArray();
            // Results are grouped in extension order, and a name matching two extensions is added
            // twice.
            foreach (string extension in extensions)
            {
                retList.AddRange(fileNames.Where(x => x.EndsWith(extension.Trim(), System.StringComparison.InvariantCultureIgnoreCase)));
            }
            return retList.ToArray();
        }

        public string GetSubFolderForExtract(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            FileInfo fi = new FileInfo(fileName);
            string filename = fi.Name;
            // Only the last extension is stripped: Dl\movie.part1.rar gives Dl\movie.part1.
            return Path.Combine(fi.DirectoryName, filename.Substring(0, filename.Length - fi.Extension.Length));
        }
    }
}
