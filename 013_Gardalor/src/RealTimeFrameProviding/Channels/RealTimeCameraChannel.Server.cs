using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Scenario;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The main server's side of a channel: the event processors of the plug-ins attached to it (each gets the
    /// channel's events and raises its own into the channel), its scenario handlers, its archive controller and its
    /// performance counter.
    /// </summary>
    public partial class RealTimeCameraChannel : IRawFramesProvider
    {
        private static volatile bool _eventProcessorsRunning;
        private readonly Dictionary<Guid, EventProcessor> _eventProcessors = new Dictionary<Guid, EventProcessor>();
        private ChannelPerformanceCounter _performanceCounter;

        /// <summary>Creates the event processor of a plug-in id (the server's plug-in host sets it); null when none is registered.</summary>
        public static Func<Guid, EventProcessor> EventProcessorFactory { get; set; }

        /// <summary>The channels' event processors get events once the server runs them.</summary>
        public static void RunEventProcessorsThreads() => _eventProcessorsRunning = true;

        public static void StopEventProcessorsThreads() => _eventProcessorsRunning = false;

        public Dictionary<Guid, List<ScenarioAction>> EventHandlers { get; set; }

        /// <summary>The device's capabilities are asked again when it reconnects.</summary>
        public bool IsUpdateCapabilitiesEnabled { get; set; }

        /// <summary>The controller of the channel's recording (its channel analyser's).</summary>
        public object ArchiveConroller { get; set; }

        public ChannelPerformanceCounter RtChannelPerfomanceCounter
        {
            get
            {
                lock (_sync)
                    return _performanceCounter ?? (_performanceCounter = new ChannelPerformanceCounter(this));
            }
        }

        /// <summary>Creates and starts the event processor of the plug-in on this channel with its settings.</summary>
        public void AttachEventProcessor(Guid pluginId, PluginSettings settings)
        {
            var factory = EventProcessorFactory;
            var processor = factory == null ? null : factory(pluginId);
            if (processor == null)
            {
                Logger.LogError("Channel " + ChannelId + ": no event processor " + pluginId);
                return;
            }
            processor.GenerateEvent = (rawEvent, alarm) => EventReceiver?.ReceiveEvent(rawEvent);
            processor.ExecuteCommandSync = (command, broadcast) => ExecCommand(command, true);
            try
            {
                processor.Initialize(settings);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Channel " + ChannelId + ": event processor " + pluginId + " did not start");
                processor.Dispose();
                return;
            }
            lock (_sync)
            {
                EventProcessor old;
                if (_eventProcessors.TryGetValue(pluginId, out old))
                    old.Dispose();
                _eventProcessors[pluginId] = processor;
            }
        }

        /// <summary>Stops the event processors that the channel's configuration no longer names.</summary>
        public void DetachNotActiveEventProcessors(IEnumerable<Guid> activePluginIds)
        {
            var active = new HashSet<Guid>(activePluginIds ?? Enumerable.Empty<Guid>());
            List<EventProcessor> stopped;
            lock (_sync)
            {
                var ids = _eventProcessors.Keys.Where(id => !active.Contains(id)).ToList();
                stopped = ids.Select(id => _eventProcessors[id]).ToList();
                foreach (var id in ids)
                    _eventProcessors.Remove(id);
            }
            foreach (var processor in stopped)
                processor.Dispose();
        }

        private void NotifyEventProcessors(RawEvent rawEvent)
        {
            if (!_eventProcessorsRunning)
                return;
            List<EventProcessor> processors;
            lock (_sync)
                processors = _eventProcessors.Values.ToList();
            foreach (var processor in processors)
            {
                try
                {
                    processor.OnChannelEventReceived?.Invoke(rawEvent);
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "Channel " + ChannelId + ": event processor");
                }
            }
        }

        private void DisposeEventProcessors() => DetachNotActiveEventProcessors(null);
    }

    /// <summary>What gives a stream's raw frames to the queues attached to it (a channel, or a reserved channel).</summary>
    public interface IRawFramesProvider
    {
        void AttachFrameQueue(Gardalor.IpDevices.ChannelStreamTypes streamType, Guid queueId, CommonTools.DataQueue.IQueueWriter<FrameRef> queue);

        void DetachFrameQueue(Gardalor.IpDevices.ChannelStreamTypes streamType, Guid queueId);
    }

    /// <summary>A channel's counters for the performance registry: the frames and bytes of its streams.</summary>
    public class ChannelPerformanceCounter
    {
        private readonly RealTimeCameraChannel _channel;

        public ChannelPerformanceCounter(RealTimeCameraChannel channel)
        {
            _channel = channel;
        }

        public Statistics.ChannelStatistics GetStatistics() => _channel.GetStreamsStatistics();
    }
}
