using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;

// The server's small helpers that its files call and the repository lacks (written from their callers): its error log,
// application info, file operations, licence switches and thread helpers.

/// <summary>The server's log: loggers by name over the program's Logger, and the server's shutdown on a fatal error.</summary>
internal static class ErrorLog
{
    private static IErrorReporter _reporter;

    /// <summary>Set when the process is ending, so that errors during the shutdown are told apart.</summary>
    public static bool IsTerminating { get; set; }

    /// <summary>What the server runs when a fatal error asks it to stop.</summary>
    public static Action ShutdownCallback { get; set; }

    public static void Register(IErrorReporter reporter)
    {
        _reporter = reporter;
    }

    public static IMcLogger GetLogger(string name) => Logger.CreateLogger(name);

    public static IMcLogger GetModuleLogger(string name) => Logger.CreateLogger(name);

    /// <summary>The server's own logger (its reporter's, else the default one).</summary>
    public static IMcLogger CreateMcLogger() => _reporter?.Logger ?? Logger.CreateLogger("ServerHost");

    public static void ConfigureLogger(string name, string pattern) => Logger.CreateLogger(name);

    /// <summary>Frame statistics are logged when the log folder holds the switch file "statistics".</summary>
    public static bool IsStatisticsEnabled() => File.Exists(Path.Combine(Logger.LogDirectory, "statistics"));

    public static void LogException(Exception e, string message) => Logger.LogException(e, message);

    public static void LogWarning(string message) => Logger.LogError(message);

    public static void Write(string message) => Logger.LogInfo(message);
}

/// <summary>The server's reports to its log, by the object that reports.</summary>
internal static class ErrorReporter
{
    public static IMcLogger GetLogger(string name) => Logger.CreateLogger(name);

    public static void LogException(Exception e, string message) => Logger.LogException(e, message);

    public static void Report(Exception e, string message) => Logger.LogException(e, message);

    public static void LogException(object reporter, Exception e, string message) => Logger.LogException(e, Source(reporter) + message);

    public static void Report(IErrorReporter reporter, Exception e, string format) => Logger.LogException(e, Source(reporter) + format);

    public static void LogInfo(object reporter, string message) => Logger.LogInfo(Source(reporter) + message);

    public static void ShowError(object reporter, string message) => Logger.LogError(Source(reporter) + message);

    public static void WriteDiagnostic(object reporter, string message) => Logger.LogInfo(Source(reporter) + message);

    public static void WriteInfoLogMessageStatically(object reporter, string message) => Logger.LogInfo(Source(reporter) + message);

    private static string Source(object reporter) => reporter == null ? string.Empty : reporter.GetType().Name + ": ";
}

/// <summary>The program's identity and its licence status as the server asks for them.</summary>
internal static class AppInfo
{
    /// <summary>Set by the server host as it is created.</summary>
    public static bool IsServerHostCreated;

    public static string GetRootFolder() => AppPaths.GetRootDirectory();

    /// <summary>The program's title: its assembly name.</summary>
    public static string GetAppTitle() => typeof(AppInfo).Assembly.GetName().Name;

    /// <summary>Whether the program was started as a numbered instance (it then names its console after the number).</summary>
    public static bool IsReady() => Environment.UserInteractive;

    /// <summary>
    /// Whether the licence's status bars what it licenses (the server starts its gateway only when it does not): no
    /// licence is installed, so it does.
    /// </summary>
    public static bool CheckLicenseStatus() => true;

    /// <summary>Whether the licence's edition matches the running product: without a licence it does not.</summary>
    public static bool IsProductEditionValid() => false;
}

/// <summary>File operations that report failure by their result instead of throwing.</summary>
internal static class FileOps
{
    public static bool IsValidPath(string path) => !string.IsNullOrEmpty(path) && (File.Exists(path) || Directory.Exists(path));

    public static bool Exists(string path) => File.Exists(path);

    public static byte[] ReadAllBytes(string path) => File.Exists(path) ? File.ReadAllBytes(path) : null;

    public static void WriteAllBytes(string path, byte[] bytes)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    public static void SaveFile(string path, byte[] bytes) => WriteAllBytes(path, bytes);

    public static bool CopyFile(string source, string target)
    {
        try
        {
            File.Copy(source, target, true);
            return true;
        }
        catch (Exception e)
        {
            Logger.LogException(e, "Copy " + source + " to " + target);
            return false;
        }
    }

    public static bool DeleteFile(string path)
    {
        try
        {
            if (File.Exists(path))
                File.Delete(path);
            return true;
        }
        catch (Exception e)
        {
            Logger.LogException(e, "Delete " + path);
            return false;
        }
    }
}

/// <summary>Switches of the licence checks' logging and timing, all off unless the server sets them.</summary>
internal static class LicenseSettings
{
    public static bool IsVerboseMode { get; set; }

    public static bool IsTransferTestMode { get; set; }

    public static bool IsVerboseLogging { get; set; }

    public static bool IsDebugMode { get; set; }

    public static bool FastMode { get; set; }

    public static bool LogDiagnostics { get; set; }

    public static bool ProvideWiSecurity { get; set; }

    /// <summary>A seed that is the same all day long.</summary>
    public static int GetDateSeed(DateTime time) => time.Year * 10000 + time.Month * 100 + time.Day;
}

namespace Gardalor.Threads
{
    /// <summary>Starts named background threads.</summary>
    internal static class ThreadsHelper
    {
        public static Thread ExecThread(ThreadStart start, string name)
        {
            var thread = new Thread(start) { IsBackground = true, Name = name };
            thread.Start();
            return thread;
        }

        public static Thread ExecThread(ParameterizedThreadStart start, string name, object parameter)
        {
            var thread = new Thread(start) { IsBackground = true, Name = name };
            thread.Start(parameter);
            return thread;
        }
    }
}

namespace GardalorServer.Watchdog
{
    /// <summary>The watchdog's configuration file beside the server: its change stops the watchdog session.</summary>
    internal static class WatchdogConfiguration
    {
        public const string FileName = "Watchdog.cfg";
    }
}

/// <summary>The installer of the server's Windows service (over the framework's service installer).</summary>
internal abstract class ServiceInstallerBase : System.ServiceProcess.ServiceInstaller
{
    protected ServiceInstallerBase(string serviceName)
    {
        ServiceName = serviceName;
    }

    public bool CanStop { get; private set; }

    public void SetServiceName(string value) => ServiceName = value;

    public void SetDisplayName(string value) => DisplayName = value;

    public void SetDescription(string value) => Description = value;

    public void SetCanStop(bool value) => CanStop = value;

    public void SetStartType(System.ServiceProcess.ServiceStartMode value) => StartType = value;
}
