/*
 * Gives static access to one shared logger. Each method forwards to LogMgr, which
 * PluginDefinition.Initialize assigns, so any call made while LogMgr is still null throws
 * NullReferenceException.
 */
using Gardalor;

namespace FaceRecognition
{
    public static class LogManager
    {
        public static IMcLogger LogMgr;

        public static void LogException(System.Exception e, string info)
        {
            LogMgr.LogException(e, info);
        }

        public static void LogError(string info)
        {
            LogMgr.LogError(info);
        }

        public static void LogDebug(string info)
        {
            LogMgr.LogDebug(info);
        }

        public static void LogInfo(string info)
        {
          LogMgr.LogInfo(info);
        }
    }
}
