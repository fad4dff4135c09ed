/// <summary>
/// Static store for the log manager and plugin host factory obtained from the host; both stay null
/// until Attach runs, and only this assembly can call it.
/// </summary>
public static class PluginHostContext
{
    private static Gardalor.IMcLogMgr _logManager;
    private static Gardalor.IPluginHostFactory _hostFactory;

    public static Gardalor.IMcLogMgr LogManager { get { return PluginHostContext._logManager; } private set { PluginHostContext._logManager = value; } }
    public static Gardalor.IPluginHostFactory HostFactory { get { return PluginHostContext._hostFactory; } private set { PluginHostContext._hostFactory = value; } }

    internal static void Attach(Gardalor.IPluginHost host)
    {
        // Each call overwrites both values with the newest host's services.
        PluginHostContext.LogManager = host.GetLogManager();
        PluginHostContext.HostFactory = host.CreatePluginHostFabric();
    }
}
