/*
 * Plugin entry point that reports a fixed identity, name and module tag, and on Initialize caches
 * the host's app info statically and registers four smoke and fire event types.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;
using Localization;

[Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220")]
public class SmokeFireDetectorPlugin : IPlugin
{
    #region IPlugin Members

    public Guid Id
    {
        // Same literal as the Guid attribute above, so both must change together.
        get { return new Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220"); }
    }

    public string Name
    {
        get { return Strings.Plugins.SmokeFireDetector.PluginName + ". Common."; }
    }

    public string ModuleTag
    {
        get { return "LtvGorizont"; }
    }

    public void Initialize(IPluginHost host)
    {
        // The value is held in a static field, so it is shared process-wide and each Initialize
        // call overwrites it.
        AppInfoStore.AppInfo = host.GetAppInfo();

        host.RegisterExternalEvent(typeof (SmokeFireDetectorLogic.SmokeAlarmEvent));
        host.RegisterExternalEvent(typeof (SmokeFireDetectorLogic.SmokeVisualisatorEvent));
        host.RegisterExternalEvent(typeof (SmokeFireDetectorLogic.FireAlarmEvent));
        host.RegisterExternalEvent(typeof (SmokeFireDetectorLogic.FireVisualisatorEvent));
    }

    #endregion
}

public static class AppInfoStore
{
    public static IPluginAppInfo AppInfo;
}
