using System;
using Gardalor;

namespace SolraRix
{
    /// <summary>The tray monitor's log (the Logger facade under the name "BelsaTia").</summary>
    internal static class Log
    {
        private static readonly IMcLogger _logger = Logger.CreateLogger("BelsaTia");

        public static IMcLogger Instance()
        {
            return _logger;
        }

        public static void Error(Exception e, string info = "")
        {
            _logger.LogException(e, info);
        }

        public static void Warning(string info)
        {
            _logger.LogError(info);
        }

        public static void Info(string info)
        {
            _logger.LogInfo(info);
        }
    }
}
