/*
 * Appends timestamped lines to a daily log file and echoes them to the console, filtered by the
 * configured level names; any failure while logging is swallowed.
 */
using System;
using System.IO;
using System.Linq;
using SZipHandler.Entities;

namespace SZipHandler
{
    public class Logger
    {
        private readonly string _logPath;
        private readonly string[] _loggingStatus;

        public Logger(string logPath, string[] loggingStatus)
        {
            _logPath = logPath;
            _loggingStatus = loggingStatus;
        }

        public void Log(LogStatus logStatus, string message)
        {
            try
            {
                // Level names must match the enum text exactly, for example "DEBUG"; an empty list
                // turns off all logging.
                if (_loggingStatus.Count(x => x == logStatus.ToString()) <= 0)
                    return;
                string fileName = Path.Combine(_logPath, $"{DateTime.Now.ToString("yyyyMMdd")}.log");
                FileStream fs = null;
                if (File.Exists(fileName))
                    fs = new FileStream(fileName, FileMode.Append, FileAccess.Write);
                else
                    fs = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write);
                using (fs)
                {
                    string messageToWrite = $"[{DateTime.Now.ToString()}] [{logStatus.ToString()}] [{message}]\n";
                    Console.WriteLine(messageToWrite);
                    // Written as UTF-16 without a byte-order mark, so each common character takes
                    // two bytes.
                    fs.Write(System.Text.Encoding.Unicode.GetBytes(messageToWrite), 0, System.Text.Encoding.Unicode.GetByteCount(messageToWrite));
                    fs.Flush();
                    fs.Close();
                }
            }
            catch { }
        }

        public void Log(Exception exception)
        {
            // Uses the exception's ToString, which carries its type, message and stack trace.
            Log(LogStatus.ERROR, exception.ToString());
        }
    }
}
