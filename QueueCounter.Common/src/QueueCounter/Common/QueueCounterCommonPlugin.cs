using System;
using System.Runtime.InteropServices;
using Gardalor;
using QueueCounter.Common.Events;

namespace QueueCounter.Common
{
    /// <summary>
    /// The queue counter's common half, loaded by the server and the client: registers the events that the analyst
    /// raises.
    /// </summary>
    [Guid("B77A4CC5-A5FE-406C-9844-BE38230C8F0C")]
    public sealed class QueueCounterCommonPlugin : IPlugin
    {
        public Guid Id => new Guid("B77A4CC5-A5FE-406C-9844-BE38230C8F0C");
        public string Name => "QueueCounter.Common";
        public string Manufacturer => "LtvGorizont";

        public void Initialize(IPluginHost host)
        {
            host.RegisterExternalEvent(typeof(QueueCountEvent));
            host.RegisterExternalEvent(typeof(QueueCountAlertEvent));
            host.RegisterExternalEvent(typeof(VisualizationEvent));
            host.RegisterExternalEvent(typeof(DebugVisualizationEvent));
            host.RegisterExternalEvent(typeof(ModuleNotInstalledEvent));
            host.RegisterExternalEvent(typeof(NnEngineNotInitializedEvent));
        }
    }
}
