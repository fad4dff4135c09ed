/*
 * Declares the logging contract: a named logger with info, error, debug and exception entries,
 * plus an interface for objects exposing their logger.
 */
using System;

namespace ElvoVan.Common
{
    public interface ILoggable
    {
        IMcLogger LoggerInstance { get; }

        string GetFormattedLogStr(string info);
    }

    public interface IMcLogger
    {
        string Name { get; }
        void LogInfo(string info);
        void LogError(string info);
        void LogException(Exception e, string info);
        void LogDebug(string info);

        void LogDebugException(Exception ex, string info);
        void LogInfoException(Exception ex, string info);
    }
}
