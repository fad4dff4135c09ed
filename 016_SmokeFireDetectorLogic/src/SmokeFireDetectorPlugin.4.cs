/*
 * Registers the smoke and fire alarm and visualisator event types with the host and stores the
 * host's app info in a static field that stays null until Initialize runs.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;

[Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220")]
public class SmokeFireDetectorPlugin : IPlugin
{
    public Guid Id
    {
        // Repeats the class's Guid attribute value, building a new Guid on each read.
        get { return new Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220"); }
    }
    public string Name { get { return Localization.Strings.Plugins.SmokeFireDetector.PluginName + ". Common.";} }

    public string ProductModel
    {
        get { return "LtvGorizont"; }
    }

    public void Initialize(IPluginHost host)
    {
        PluginContext.AppInfo = host.GetAppInfo();

        host.RegisterExternalEvent(typeof(SmokeFireDetectorLogic.SmokeAlarmEvent));
        host.RegisterExternalEvent(typeof(SmokeFireDetectorLogic.SmokeVisualisatorEvent));
        host.RegisterExternalEvent(typeof(SmokeFireDetectorLogic.FireAlarmEvent));
        host.RegisterExternalEvent(typeof(SmokeFireDetectorLogic.FireVisualisatorEvent));
    }
}

public static class PluginContext
{
    /// <summary>
    /// Overwritten by every Initialize call.
    /// </summary>
    public static IPluginAppInfo AppInfo;
}
