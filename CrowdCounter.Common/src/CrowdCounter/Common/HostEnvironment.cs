using Gardalor;

namespace CrowdCounter.Common
{
    /// <summary>
    /// What the crowd counter takes from the program that loaded it (paths, log, settings converter); set when the
    /// host initializes the plug-in, null before.
    /// </summary>
    public static class HostEnvironment
    {
        private static IPluginAppInfo _appInfo;
        private static IMcLogMgr _logger;
        private static IJsonConverter _serializer;

        public static IPluginAppInfo GetPathFinder() => _appInfo;

        public static IMcLogMgr GetLogger() => _logger;

        public static IJsonConverter GetSerializer() => _serializer;

        internal static void Attach(IPluginHost host)
        {
            _appInfo = host.GetAppInfo();
            _logger = host.GetLogManager();
            _serializer = host.GetJsonConverter();
        }
    }
}
