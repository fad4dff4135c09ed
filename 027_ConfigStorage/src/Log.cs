using System;
using Gardalor;

/// <summary>The config storage's logs: its general log, the storage's and the logins'.</summary>
internal static class Log
{
    public static readonly IMcLogger Instance = Logger.CreateLogger("ConfigStorage");

    public static readonly IMcLogger StorageLog = Logger.CreateLogger("ConfigStorage_Storage");

    public static readonly IMcLogger AuthLog = Logger.CreateLogger("ConfigStorage_Auth");

    public static IMcLogger CurrentInstance
    {
        get { return Instance; }
    }

    public static IMcLogger Default
    {
        get { return Instance; }
    }

    public static void LogException(Exception exception, string message)
    {
        Instance.LogException(exception, message);
    }

    public static void Error(Exception exception, string message)
    {
        Instance.LogException(exception, message);
    }
}

/// <summary>The messages of a processor in the config storage's log, with the processor that tells them.</summary>
internal static class ServerLogger
{
    public static void LogInfo(object sender, string message)
    {
        Log.Instance.LogInfo(sender + ": " + message);
    }

    public static void LogWarning(object sender, string message)
    {
        Log.Instance.LogError(sender + ": " + message);
    }
}
