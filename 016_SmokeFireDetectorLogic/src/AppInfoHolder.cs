/*
 * Provides a single static IPluginAppInfo slot that any code can read or assign.
 */
using Gardalor;

public static class AppInfoHolder
{
    public static IPluginAppInfo AppInfo;

}
