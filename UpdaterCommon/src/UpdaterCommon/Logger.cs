using System;
using System.IO;
using System.Text;

namespace UpdaterCommon
{
    /// <summary>
    /// Log of the updaters: %ProgramData%\CallevelGorizont\Logs_ZendeBex\&lt;name&gt;_Log_&lt;time&gt;.txt. Every I/O
    /// failure is swallowed, so logging never throws to callers.
    /// </summary>
    public static class Logger
    {
        private const string LogFolderName = "Logs_ZendeBex";
        private static string _logName = "ZendeBex";
        private static string _logFilePath;

        /// <summary>
        /// Names the log of this run (the updater passes its first argument); the lines that follow go to a file of
        /// that name. Characters that a file name cannot hold are dropped.
        /// </summary>
        public static void Initialize(string logName)
        {
            _logName = string.Concat(logName.Split(Path.GetInvalidFileNameChars()));
            _logFilePath = null;
        }

        private static string LogFilePath
        {
            get
            {
                // Fixed on first use after Initialize, as in ZendeBex.Logger.
                if (string.IsNullOrEmpty(_logFilePath))
                {
                    var logDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CallevelGorizont", LogFolderName);
                    Directory.CreateDirectory(logDir);
                    _logFilePath = Path.Combine(logDir, _logName + "_Log_" + DateTime.Now.ToString("yyyy-MM-dd#hh_mm_ss") + ".txt");
                }
                return _logFilePath;
            }
        }

        public static void WriteToLog(string str)
        {
            try
            {
                using (var writer = new StreamWriter(LogFilePath, true, Encoding.UTF8))
                {
                    writer.WriteLine("[{0}]  {1}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), str);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void LogError(Exception exception, string message)
        {
            WriteToLog("ERROR: " + message + Environment.NewLine + exception);
        }
    }
}
