/*
 * Registers the plugin with the host: on Initialize it saves the host's application info in a
 * static field and registers all four smoke and fire event types.
 */
using System;

using Gardalor;
using Gardalor.Core;
using System.Runtime.InteropServices;
using Localization.Strings.Plugins;
using SmokeFireDetectorLogic;

[GuidAttribute("F41B3543-2738-4D8B-9FCE-E2399A7E9220")]
public class SmokeFireDetectorPlugin : IPlugin
{
    /// <summary>
    /// Id parses the same Guid string as the class attribute, so the two agree only while both are
    /// edited together.
    /// </summary>
    public Guid Id => Guid.Parse("F41B3543-2738-4D8B-9FCE-E2399A7E9220");
    public string Name => SmokeFireDetector.PluginName + ". Common.";
    public string ProviderName => "ExampleVendor";
    public void Initialize(IPluginHost host)
    {
        PluginContext.AppInfo = host.GetAppInfo();

        host.RegisterExternalEvent(typeof(SmokeAlarmEvent));
        host.RegisterExternalEvent(typeof(SmokeVisualisatorEvent));
        host.RegisterExternalEvent(typeof(FireAlarmEvent));
        host.RegisterExternalEvent(typeof(FireVisualisatorEvent));
    }
}

public static class PluginContext
{
    /// <summary>
    /// AppInfo stays null until Initialize runs.
    /// </summary>
    public static IPluginAppInfo AppInfo;
}
