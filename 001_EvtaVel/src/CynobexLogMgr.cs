using System;
using System.Collections.Concurrent;
using System.IO;
using ElvoVan.Common;

/// <summary>
/// The worker's loggers by name; each appends lines to Logs/&lt;name&gt;.log beside the program. LogException
/// writes to the Main log.
/// </summary>
public static class CynobexLogMgr
{
    private static readonly ConcurrentDictionary<string, IMcLogger> Loggers = new ConcurrentDictionary<string, IMcLogger>();

    public static void CreateLogger(string name) => Loggers.GetOrAdd(name, n => new FileLogger(n));

    public static IMcLogger GetLogger(string name) => Loggers[name];

    public static void LogException(Exception e, string info)
    {
        CreateLogger("Main");
        GetLogger("Main").LogException(e, info);
    }

    private sealed class FileLogger : IMcLogger
    {
        private readonly string _path;

        public FileLogger(string name)
        {
            Name = name;
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            Directory.CreateDirectory(folder);
            _path = Path.Combine(folder, name + ".log");
        }

        public string Name { get; }

        public void LogInfo(string info) => Write("INFO", info);
        public void LogError(string info) => Write("ERROR", info);
        public void LogException(Exception e, string info) => Write("ERROR", info + " " + e);
        public void LogDebug(string info) => Write("DEBUG", info);
        public void LogDebugException(Exception ex, string info) => Write("DEBUG", info + " " + ex);
        public void LogInfoException(Exception ex, string info) => Write("INFO", info + " " + ex);

        private void Write(string level, string text)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {text}{Environment.NewLine}";
            lock (this)
            {
                using (var log = new FileStream(_path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(line);
                    log.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
