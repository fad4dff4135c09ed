using System;
using Gardalor.ClientServer;

/// <summary>The journal of what request processors did for their clients, written to each request's own log.</summary>
internal static class ProcessorEventJournal
{
    public static void LogRequest(ClientRequestContext context, string message)
    {
        context.LoggerInstance.LogInfo(context.GetFormattedLogStr(message));
    }

    public static void LogError(ClientRequestContext context, Exception exception, string message)
    {
        context.LoggerInstance.LogException(exception, context.GetFormattedLogStr(message));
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
