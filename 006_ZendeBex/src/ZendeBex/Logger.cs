/*
 * Appends timestamped lines to one log file per process run, stored in
 * CallevelGorizont\Logs_ZendeBex under the common application data folder. Each write opens and
 * closes the file. Every I/O error is swallowed, so logging can never stop an update.
 */
using System;
using System.IO;
using System.Text;

namespace ZendeBex
{
    public static class Logger
    {
        private const string AppName = "ZendeBex";
        private static string _logFilePath  = null;

        public static string LogFileFilePath
        {
            get
            {
                // The path is built on first use and then cached. Its timestamp uses "hh", the
                // 12-hour hour, so runs started at 3 AM and 3 PM both give "03".
                if (String.IsNullOrEmpty(_logFilePath))
                {
                    var logDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "CallevelGorizont", "Logs_" + AppName);

                    if (!Directory.Exists(logDir))
                    {
                        Directory.CreateDirectory(logDir);
                    }

                    _logFilePath = Path.Combine(logDir, @"ZendeBex_Log_" + DateTime.Now.ToString("yyyy-MM-dd#hh_mm_ss") + ".txt");
                }

                return _logFilePath;
            }
        }
        public static void CreateToLog()
        {
            try
            {
                // Opening with append set to false creates the file, or truncates an existing one
                // to empty.
                using (new StreamWriter(LogFileFilePath, false, Encoding.UTF8))
                {
                }
            }
            catch (Exception)
            {
            }
        }
        public static void WriteToLog(string str)
        {
            try
            {
                using (var writer = new StreamWriter(LogFileFilePath, true, Encoding.UTF8))
                {
                    // Each line starts with the local time in 24-hour form inside brackets, then
                    // two spaces, then the text.
                    writer.WriteLine("[{0}]  {1}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), str);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
