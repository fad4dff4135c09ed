using Gardalor;

/// <summary>
/// What the client plug-in keeps from its host when it is initialized.
/// </summary>
internal static class Tools
{
    public static IPluginAppInfo AppInfo { get; private set; }

    public static IMcLogMgr LogManager { get; private set; }

    public static void Initialize(IPluginHost host)
    {
        AppInfo = host.GetAppInfo();
        LogManager = host.GetLogManager();
    }
}
