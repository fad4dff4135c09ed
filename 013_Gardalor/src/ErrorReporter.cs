using System;
using Gardalor;

/// <summary>
/// The server's error reporting: loggers by name and the reports of exceptions, written to the default log.
/// </summary>
public static class ErrorReporter
{
    /// <summary>The logger of the given name.</summary>
    public static IMcLogger GetLogger(string name)
    {
        return Logger.CreateLogger(name);
    }

    public static void LogException(Exception exception, string message)
    {
        Logger.LogException(exception, message);
    }

    /// <summary>Reports an error (an exception that ends what was being done).</summary>
    public static void Error(Exception exception, string message)
    {
        Logger.LogException(exception, message);
    }

    /// <summary>Reports an exception that was caught and handled.</summary>
    public static void Report(Exception exception, string message)
    {
        Logger.LogException(exception, message);
    }
}
