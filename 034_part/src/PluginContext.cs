/*
 * Holds host services in static properties shared across the plugin; they stay null until
 * Initialize runs, and each later call replaces all three.
 */
using Gardalor;

// ReSharper disable once CheckNamespace

public static class PluginContext
{
    public static IPluginAppInfo AppInfo { get; private set; }

    public static IMcLogMgr LogManager { get; private set; }

    public static IPluginHostFactory HostFactory { get; private set; }

    public static void Initialize(IPluginHost host)
    {
        AppInfo = host.GetAppInfo();
        LogManager = host.GetLogManager();
        HostFactory = host.CreatePluginHostFabric();
    }
}
