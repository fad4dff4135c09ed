using System;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// The base of the AutoMarshal Light analyst on 013's VideoAnalyst (missing from the repository, written from its
/// caller): it keeps what the host hands at Initialize, and passes the events that the analyst queues to the host
/// through GenerateEvent as they come.
/// </summary>
internal abstract class AnalystBase : VideoAnalyst
{
    protected AnalystBase()
    {
        EventQueue = new DataQueue<RawEvent>(100);
        EventQueue.SetNotifyData(null, _ => RaiseQueuedEvents(), false);
    }

    /// <summary>The events for the host; each is raised on the thread that queues it.</summary>
    protected DataQueue<RawEvent> EventQueue { get; }

    protected Guid ChannelId { get; private set; }

    protected IPluginAnalystToolSet ToolSet { get; private set; }

    protected PluginEnvironment Environment { get; private set; }

    public override void Initialize(Guid id, IPluginAnalystToolSet analystToolSet, PluginEnvironment pluginEnv)
    {
        ChannelId = id;
        ToolSet = analystToolSet;
        Environment = pluginEnv;
    }

    /// <summary>Drops the events not yet raised, after a failed start.</summary>
    protected void Cleanup()
    {
        EventQueue.Clear();
    }

    public override void Dispose()
    {
        Cleanup();
        EventQueue.Dispose();
    }

    private void RaiseQueuedEvents()
    {
        foreach (var item in EventQueue.DequeueAll())
            GenerateEvent?.Invoke(item, false);
    }
}
