using Gardalor;

namespace CommonSettings
{
    /// <summary>
    /// What the client plug-in keeps from its host: the application's info (null before the plug-in is initialized).
    /// </summary>
    public static class CommonSettings
    {
        public static IPluginAppInfo AppInfo;
    }
}
