using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

/// <summary>
/// The program's logging facade. Each named logger writes to its own file Logs/&lt;name&gt;.log beside the
/// program (log4net does the writing); the static Log* methods write to the default logger "Server".
/// ConfigureLogger sets the line pattern of a logger before it is first created.
/// </summary>
public static class Logger
{
    public const string DefaultLoggerName = "Server";
    public const string DefaultPattern = "%date [%thread] %-5level %message%newline";

    private static readonly object Sync = new object();
    private static readonly Dictionary<string, string> Patterns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<string, IMcLogger> Loggers = new Dictionary<string, IMcLogger>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Folder of the log files: Logs beside the program.</summary>
    public static string LogDirectory
    {
        get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs"); }
    }

    /// <summary>Sets the line pattern (log4net pattern layout) of the named logger.</summary>
    public static void ConfigureLogger(string name, string pattern)
    {
        lock (Sync)
        {
            Patterns[name] = pattern;
            IMcLogger existing;
            if (Loggers.TryGetValue(name, out existing))
                ((McLogger)existing).SetPattern(pattern);
        }
    }

    public static IMcLogger CreateLogger(string name)
    {
        if (string.IsNullOrEmpty(name))
            name = DefaultLoggerName;
        lock (Sync)
        {
            IMcLogger logger;
            if (!Loggers.TryGetValue(name, out logger))
            {
                string pattern;
                if (!Patterns.TryGetValue(name, out pattern))
                    pattern = DefaultPattern;
                logger = new McLogger(name, pattern);
                Loggers.Add(name, logger);
            }
            return logger;
        }
    }

    public static IMcLogger CreateDefaultLogger()
    {
        return CreateLogger(DefaultLoggerName);
    }

    public static IMcLogger MCLogger()
    {
        return CreateDefaultLogger();
    }

    public static IMcLogger MCLogger(string name)
    {
        return CreateLogger(name);
    }

    public static void LogInfo(string info)
    {
        CreateDefaultLogger().LogInfo(info);
    }

    public static void LogError(string info)
    {
        CreateDefaultLogger().LogError(info);
    }

    public static void LogError(Exception e, string info)
    {
        CreateDefaultLogger().LogException(e, info);
    }

    /// <summary>A line at the warning level of the default log.</summary>
    public static void Warning(string info)
    {
        var logger = CreateDefaultLogger();
        var mcLogger = logger as McLogger;
        if (mcLogger != null)
            mcLogger.LogWarning(info);
        else
            logger.LogInfo(info);
    }

    /// <summary>LogError under the name the client programs call it.</summary>
    public static void Error(Exception e, string info)
    {
        LogError(e, info);
    }

    public static void LogException(Exception e)
    {
        CreateDefaultLogger().LogException(e, string.Empty);
    }

    /// <summary>The same as LogException (the name the configurator's plans use).</summary>
    public static void Log(Exception e, string info)
    {
        LogException(e, info);
    }

    public static void LogException(Exception e, string info)
    {
        CreateDefaultLogger().LogException(e, info);
    }

    /// <summary>An exception that is worth a debug line only.</summary>
    public static void KbcDebug(Exception e, string info)
    {
        CreateDefaultLogger().LogDebugException(e, info);
    }

    /// <summary>Records what the user did in the MCM player (the "CalviRaActions" log).</summary>
    public static void LogCalviRaAction(string action)
    {
        CreateLogger("CalviRaActions").LogInfo(action);
    }

    /// <summary>A named logger backed by its own log4net logger and file appender.</summary>
    private sealed class McLogger : IMcLogger
    {
        private readonly ILog _log;
        private readonly RollingFileAppender _appender;

        public McLogger(string name, string pattern)
        {
            Name = name;
            var repository = LogManager.CreateRepository("Gardalor." + name + "." + Guid.NewGuid().ToString("N"));
            var hierarchy = (Hierarchy)repository;
            _appender = new RollingFileAppender
            {
                File = Path.Combine(LogDirectory, name + ".log"),
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaxSizeRollBackups = 5,
                MaximumFileSize = "10MB",
                StaticLogFileName = true,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = CreateLayout(pattern),
            };
            _appender.ActivateOptions();
            hierarchy.Root.AddAppender(_appender);
            hierarchy.Root.Level = log4net.Core.Level.All;
            hierarchy.Configured = true;
            _log = LogManager.GetLogger(repository.Name, name);
        }

        public string Name { get; private set; }

        public void SetPattern(string pattern)
        {
            _appender.Layout = CreateLayout(pattern);
        }

        private static PatternLayout CreateLayout(string pattern)
        {
            var layout = new PatternLayout(pattern);
            layout.ActivateOptions();
            return layout;
        }

        public void LogInfo(string info) { _log.Info(info); }

        public void LogError(string info) { _log.Error(info); }

        public void LogWarning(string info) { _log.Warn(info); }

        public void LogException(Exception e, string info) { _log.Error(info, e); }

        public void LogDebug(string info) { _log.Debug(info); }

        public void LogDebugException(Exception ex, string info) { _log.Debug(info, ex); }

        public void LogInfoException(Exception ex, string info) { _log.Info(info, ex); }
    }
}
