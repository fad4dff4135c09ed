using System;

namespace Configurator
{
    /// <summary>The configurator's log (the client log of the Logger facade).</summary>
    internal static class Log
    {
        public static void Error(Exception e, string info)
        {
            Logger.LogException(e, info);
        }

        public static void ErrorException(Exception e, string info = "")
        {
            Logger.LogException(e, info);
        }

        public static void Exception(Exception e, string info)
        {
            Logger.LogException(e, info);
        }

        public static void LogError(Exception e, string info)
        {
            Logger.LogException(e, info);
        }

        public static void Warn(string info)
        {
            Logger.LogError(info);
        }

        public static void Warn(Exception e, string info)
        {
            Logger.LogException(e, info);
        }

        public static void Warning(Exception e, string info)
        {
            Logger.LogException(e, info);
        }
    }
}
