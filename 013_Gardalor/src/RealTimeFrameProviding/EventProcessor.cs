/*
 * Abstract base for plugin event handlers that subclasses complete with Initialize, SetSettings
 * returning PluginSettings, and Dispose. The three public delegate fields are assigned from
 * outside and are null until then.
 */
using Gardalor.Action_;
using System;

namespace Gardalor.RealTimeFrameProviding
{
    public abstract class EventProcessor : IDisposable
    {
        public GenerateEventDelegate GenerateEvent;
        public ExecuteCommandExDelegate ExecuteCommandSync;
        public ReceiveEventDelegate OnChannelEventReceived;

        public abstract void Initialize(PluginSettings settings);
        
        public abstract PluginSettings SetSettings(PluginSettings settings);
        
        public abstract void Dispose();
    }
}
