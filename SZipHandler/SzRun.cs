/*
 * Runs the configured extractor executable on one archive and returns its console output, or an
 * error text when the executable or the archive is missing.
 */
using System.Diagnostics;
using System.IO;

namespace SZipHandler
{
    public class SzRun
    {
        private readonly string _exeFile;

        public SzRun(string exeFile)
        {
            _exeFile = exeFile;
        }

        public string RunProcess(string fileName, string outFolder)
        {
            if (!File.Exists(_exeFile))
                return $"Application not Exists ({_exeFile})";

            if (!File.Exists(fileName))
                return $"Archive not Exists ({fileName})";

            Process process = new Process();

            // Both paths are quoted so spaces in them survive argument parsing.
            process.StartInfo = new ProcessStartInfo(_exeFile, $"x -o\"{outFolder}\" \"{fileName}\" -y");
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;

            process.Start();

            // Output is read to the end before waiting, so a full pipe buffer cannot stall the
            // child while this thread waits for it.
            string output = process.StandardOutput.ReadToEnd();

            process.WaitForExit();
            // Frees the process and pipe handles at once, since the worker extracts in a long loop.
            process.Dispose();

            return output;
        }
    }
}
