using Gardalor;

/// <summary>
/// The client half's link to its host, kept when the plug-in is initialized: the log that the live overlay writes to.
/// </summary>
internal static class PeopleCountingClientSetup
{
    public static IMcLogMgr LogManager { get; private set; }

    public static void Initialize(IPluginHost host)
    {
        LogManager = host.GetLogManager();
    }
}
