/*
 * Identifies the plugin to its host and, on Initialize, stores the host's services in
 * PluginContext before registering four event types as external events.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;
using HardHatDetection.Common;
using HardHatDetection.Common.Events;


[Guid("C06A8906-7E9B-446B-B0DC-2D9FF537919C")]
// ReSharper disable once CheckNamespace
sealed class HardHatDetectionPlugin : IPlugin
{
    /// <summary>
    /// Returns the same GUID as the class attribute, so change both together.
    /// </summary>
    public Guid Id => new Guid("C06A8906-7E9B-446B-B0DC-2D9FF537919C");

    public string Name => "HardHatDetection.Common";

    public string Manufacturer => "Contoso Vision Works";

    public void Initialize(IPluginHost host)
    {
        PluginContext.Initialize(host);

        host.RegisterExternalEvent(typeof(TrajectoryStateVisualizationEvent));
        host.RegisterExternalEvent(typeof(HardHatDetectionAlertEvent));
        host.RegisterExternalEvent(typeof(ModuleNotInstalled));
        host.RegisterExternalEvent(typeof(NnEngineNotInitializedEvent));
    }
}
