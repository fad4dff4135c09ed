using Gardalor;

/// <summary>
/// The plug-in's log: the host's log manager, kept when the plug-in is initialized (null before).
/// </summary>
internal static class AppLogger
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
