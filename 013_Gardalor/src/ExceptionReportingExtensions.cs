using System;
using Gardalor;

/// <summary>What the clients do with an exception they catch: log it (and go on), or throw it on wrapped.</summary>
public static class ExceptionReportingExtensions
{
    public static void LogException(this Exception e)
    {
        Logger.LogException(e);
    }

    public static void LogException(this Exception e, string info)
    {
        Logger.LogException(e, info);
    }

    /// <summary>Logs the exception with what was being done (the configurator's views' name of LogException).</summary>
    public static void Log(this Exception e, string info)
    {
        Logger.LogException(e, info);
    }

    public static void LogError(this Exception e, string info)
    {
        Logger.LogException(e, info);
    }

    /// <summary>Logs the exception caught around a step that the older configurator screens go on after.</summary>
    public static void CatchWithLogError(this Exception e, string info)
    {
        Logger.LogException(e, info);
    }

    /// <summary>Logs the exception to the logger of the part that caught it.</summary>
    public static void CatchWithLogError(this Exception e, IMcLoggable owner, string info)
    {
        owner.LogError(e, info);
    }

    /// <summary>Logs the exception at the warning level (a fault the screen goes on without).</summary>
    public static void WarnEx(this Exception e, string info)
    {
        Logger.Warning(info + " " + e);
    }

    /// <summary>Logs a COM failure (e.g. of the directory services) with its error code.</summary>
    public static void LogComException(this System.Runtime.InteropServices.COMException e)
    {
        Logger.LogException(e, "COM error 0x" + e.ErrorCode.ToString("X8"));
    }

    /// <summary>Logs the exception with where it was caught; the caller goes on.</summary>
    public static void ProcessException(this Exception e, string info)
    {
        Logger.LogException(e, info);
    }

    /// <summary>Logs the exception and swallows it.</summary>
    public static void ReportAndEatException(this Exception e, string info)
    {
        Logger.LogException(e, info);
    }

    /// <summary>Throws a GardalorException with the message, the exception as its inner one.</summary>
    public static void ThrowWrappedException(this Exception e, string message)
    {
        throw new GardalorException(message, e);
    }

    /// <summary>Throws an InvalidOperationException with the text as its message.</summary>
    public static void ThrowInvalidOperationException(this string message)
    {
        throw new InvalidOperationException(message);
    }
}

/// <summary>Logging of the faults that a screen shows around (a missing icon, ...) and goes on without.</summary>
public static class ToolsForCheckGUI
{
    public static void LogDebugException(Exception e, string info)
    {
        Logger.LogException(e, info);
    }
}
