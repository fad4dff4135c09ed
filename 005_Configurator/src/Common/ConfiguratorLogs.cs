using System;
using Gardalor;

namespace Configurator
{
    /// <summary>The configurator's named loggers and its log (over the program's Logger).</summary>
    internal static class LogManager
    {
        public static IMcLogger GetLogger(string name)
        {
            return LoggerFactory.GetLogger(name);
        }

        public static void LogException(Exception exception, string message)
        {
            Logger.LogException(exception, message);
        }

        public static void LogError(Exception exception, string message)
        {
            Logger.LogError(exception, message);
        }

        public static void LogError(string message)
        {
            Logger.LogError(message);
        }
    }
}

namespace Configurator
{
    internal static class ExceptionHelper
    {
        /// <summary>Writes the exception with its inner exceptions to the program's log.</summary>
        public static void ProcessExceptionChain(Exception exception, string message)
        {
            Logger.LogException(exception, message);
        }
    }
}

/// <summary>The configurator's error log (the name under which its older parts write to the program's log).</summary>
internal static class ErrorLog
{
    public static void Write(Exception exception, string message)
    {
        Logger.LogException(exception, message);
    }
}
