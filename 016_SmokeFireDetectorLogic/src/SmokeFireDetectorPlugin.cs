/*
 * Plugin entry point for the smoke and fire detector module: Initialize saves the host's
 * application info into a shared static holder, then registers four external event types with the
 * host.
 */
using Gardalor;
using System;
using System.Runtime.InteropServices;
using SmokeFireDetectorLogic;

using Localization.Strings.Plugins;

/// <summary>
/// This attribute holds the same GUID string that the Id property returns.
/// </summary>
[Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220")]
public class SmokeFireDetectorPlugin : IPlugin
{
    #region IPlugin implementation        
    /// <summary>
    /// уникальный идентификатор модуля
    /// </summary>
    public Guid Id => new Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220");
    /// <summary>
    /// Наименование плагина
    /// </summary>
    public string Name => SmokeFireDetector.PluginName + ". Common.";
    /// <summary>
    /// код плагина
    /// </summary>
    public string Manufacturer => "LtvGorizont";
    /// <summary>
    /// Метод загрузки плагина
    /// </summary>
    /// <param name="host"></param>
    public void Initialize(IPluginHost host)
    {
        // The info goes into a static holder before any event type is registered.
        AppInfoHolder.AppInfo = host.GetAppInfo();
        host.RegisterExternalEvent(typeof(SmokeAlarmEvent));
        host.RegisterExternalEvent(typeof(SmokeVisualisatorEvent));
        host.RegisterExternalEvent(typeof(FireAlarmEvent));
        host.RegisterExternalEvent(typeof(FireVisualisatorEvent));
    }
   #endregion
}
