using System;
using Gardalor;

/// <summary>The journal of what request processors did for their clients: the log "Requests".</summary>
internal static class ProcessorEventJournal
{
    private static readonly IMcLogger Log = Logger.CreateLogger("Requests");

    public static void LogRequest(object processor, string message)
    {
        Log.LogInfo(processor + ": " + message);
    }

    public static void LogError(object processor, Exception exception, string message)
    {
        Log.LogException(exception, processor + ": " + message);
    }
}

/// <summary>Marks in the debug log which requests came in.</summary>
internal static class RequestTrace
{
    public static void Write(string requestName)
    {
        ProcessLogger.Logger.LogDebug("Request " + requestName);
    }
}
