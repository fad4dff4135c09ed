using Gardalor;

namespace QueueCounter.Common
{
    /// <summary>
    /// The queue counter's log: the host's log manager, kept when the plug-in is initialized (null before).
    /// </summary>
    public static class LogProvider
    {
        private static IMcLogMgr _logManager;

        public static void Initialize(IPluginHost host)
        {
            _logManager = host.GetLogManager();
        }

        public static IMcLogMgr GetLogger()
        {
            return _logManager;
        }
    }
}
