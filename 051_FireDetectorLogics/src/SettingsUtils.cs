using Gardalor;

/// <summary>
/// What the server plug-in keeps from its host for the analysts: the application's info (its folder holds the
/// smoke classifier).
/// </summary>
internal static class SettingsUtils
{
    public static IPluginAppInfo appInfo;
}
