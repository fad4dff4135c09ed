using System;

namespace Gardalor.Logging
{
    /// <summary>The program's log in the form that the standalone host (021) writes it: over the Logger facade.</summary>
    public static class Log
    {
        public static IMcLogger GetLogFor(string name)
        {
            return Logger.CreateLogger(name);
        }

        public static void Error(Exception exception, string message)
        {
            Logger.LogException(exception, message);
        }

        public static void Fatal(string message)
        {
            Logger.LogError(message);
        }
    }
}
