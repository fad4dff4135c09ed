/*
 * Plugin entry point: when the host initializes it, it stores the host's app info in a shared
 * static holder and registers four smoke and fire event types with the host.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;
using Localization;
using SmokeFireDetectorLogic;

[Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220")]
public class SmokeFireDetectorPlugin : IPlugin
{
    public Guid Id => new Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220");
    public string Name => Strings.Plugins.SmokeFireDetector.PluginName + ". Common.";
    public string ProviderKey => "LtvGorizont";

    public void Initialize(IPluginHost host)
    {
        PluginHostContext.AppInfo = host.GetAppInfo();

        host.RegisterExternalEvent(typeof(SmokeAlarmEvent));
        host.RegisterExternalEvent(typeof(SmokeVisualisatorEvent));
        host.RegisterExternalEvent(typeof(FireAlarmEvent));
        host.RegisterExternalEvent(typeof(FireVisualisatorEvent));
    }
}

public static class PluginHostContext
{
    /// <summary>
    /// Stays null until Initialize runs, so code reading it earlier gets null.
    /// </summary>
    public static IPluginAppInfo AppInfo;
}
