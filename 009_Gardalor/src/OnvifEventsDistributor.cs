/*
 * Moves events from real-time camera channels to ONVIF subscribers. A thread started in the
 * constructor attaches a DataQueue to each ONVIF-compatible channel, polls all queues every 20 ms,
 * and raises EventReceived for each event that IsEventCompatibleWithOnvifServer accepts, along
 * with its topics. AddSubscriber and RemoveSubscriber keep a count that drives a ManualResetEvent;
 * at zero, the thread detaches from every channel and blocks. Channel start and removal
 * notifications only set a flag, and Dispose unhooks them, wakes the thread and asks it to stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

/// <summary>
/// Carries a core event and the ONVIF topic strings chosen for it to EventReceived handlers.
/// </summary>
internal class OnvifCompatibleEventArgs : EventArgs
{
    private readonly string[] _topics;

    public OnvifCompatibleEventArgs(CoreEvent onvifCompatibleEventHolder, string[] onvifEventTopics)
    {
        OnvifCompatibleEventHolder = onvifCompatibleEventHolder;
        _topics = onvifEventTopics;
    }

    public CoreEvent OnvifCompatibleEventHolder { get; }

    public string[] Topics
    {
        get { return _topics; }
    }
}

internal partial class OnvifEventDistributor : IDisposable
{
    private readonly OnvifChannelProvider _onvifChannelProvider;
    private readonly IRtChannelsController _rtChannelsController;
    private readonly Dictionary<Guid, DataQueue<CoreEvent>> _channelEventQueues = new Dictionary<Guid, DataQueue<CoreEvent>>();
    /// <summary>
    /// A single id for this distributor, used as the key when attaching and detaching its queue on
    /// every channel.
    /// </summary>
    private readonly Guid _subscriberId = Guid.NewGuid();
    private readonly Dictionary<Type, string[]> _eventTopicsByType = new Dictionary<Type, string[]>();
    private volatile bool _stopRequested;
    private volatile bool _channelsChanged;
    private volatile int _subscriberCount;
    private volatile int _channelsChangedTickCount;
    private volatile bool _disposed;
    private readonly ManualResetEvent _subscribersPresentEvent = new ManualResetEvent(false);
    private readonly object _subscriberLock = new object();

    public OnvifEventDistributor(OnvifChannelProvider rtspSpecificInfoProvider, IRtChannelsController rtChannelsController)
    {
        _onvifChannelProvider = rtspSpecificInfoProvider;
        _rtChannelsController = rtChannelsController;
        _rtChannelsController.RtChannelStarted += OnChannelChanged;
        _rtChannelsController.RtChannelRemoved += OnChannelChanged;
        ThreadUtils.StartThread(EventProcessingFunc, "OnvifEventServiceListenerThread");
    }

    private void OnChannelChanged(Guid channelId)
    {
        // Changes to channels the provider does not count as ONVIF-compatible never trigger a
        // rebuild. The tick is written before the flag, so when the worker sees the flag it also
        // sees a current timestamp.
        if (!_onvifChannelProvider.IsChannelIdCompatible(channelId))
            return;
        _channelsChangedTickCount = Environment.TickCount;
        _channelsChanged = true;
    }

    public event EventHandler<OnvifCompatibleEventArgs> EventReceived;

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }
        _disposed = true;
        _rtChannelsController.RtChannelStarted -= OnChannelChanged;
        _rtChannelsController.RtChannelRemoved -= OnChannelChanged;
        _subscribersPresentEvent.Set();
        _stopRequested = true;
    }

    public void AddSubscriber()
    {
        lock (_subscriberLock)
        {
            // Only the 0 to 1 transition sets the event, and RemoveSubscriber resets it on 1 to 0,
            // both under the same lock.
            var count = _subscriberCount == 0;
            _subscriberCount++;
            if (count)
            {
                _subscribersPresentEvent.Set();
            }
        }
    }

    public void RemoveSubscriber()
    {
        lock (_subscriberLock)
        {
            _subscriberCount--;
            if (_subscriberCount == 0)
            {
                _subscribersPresentEvent.Reset();
            }
        }
    }

    private void EventProcessingFunc()
    {
        try
        {
            var onvifCompatibleChannels = new List<RealTimeCameraChannel>();
            while (!_stopRequested)
            {
                // With no subscribers, every channel queue is detached and disposed, and the
                // thread then blocks until AddSubscriber or Dispose sets the event.
                if (_subscriberCount == 0)
                {
                    UnsubscribeFromChannels(onvifCompatibleChannels);
                    onvifCompatibleChannels.Clear();
                    _subscribersPresentEvent.WaitOne();
                    if (_stopRequested)
                        break;
                }

                // A change is applied only once RateLimiter.HasTimePassed reports 10000 since the
                // last change tick, so repeated changes keep postponing the rebuild. An empty list
                // is rebuilt on every pass, so with no compatible channels the provider is queried
                // on each 20 ms loop.
                var losKeyExpired = RateLimiter.HasTimePassed(_channelsChangedTickCount, 10000);
                var updateChannels = _channelsChanged && losKeyExpired;
                if (onvifCompatibleChannels.Count == 0 || updateChannels)
                {
                    onvifCompatibleChannels = UpdateSubscriptionToChannels(onvifCompatibleChannels);
                    _channelsChanged = false;
                }
                DistributeQueuedEvents();
                Thread.Sleep(20);
            }
            UnsubscribeFromChannels(onvifCompatibleChannels);
            _subscribersPresentEvent.Dispose();
        }
        catch (Exception e)
        {
            // Any exception that escapes the loop is logged and ends the thread; the loop is not
            // resumed.
            OnvifLog.LogInfoException(e, "ONVIF event distribution thread stopped");
        }
    }

    private void UnsubscribeFromChannels(IEnumerable<RealTimeCameraChannel> channels)
    {
        foreach (var channel in channels)
        {
            channel.DetachEventQueue(_subscriberId);
            DataQueue<CoreEvent> eventQueue;
            // The entry is removed as well as detached, so a later UpdateSubscriptionToChannels
            // can Add the same channel id without a duplicate-key exception.
            if (_channelEventQueues.TryGetValue(channel.ChannelId, out eventQueue))
            {
                _channelEventQueues.Remove(channel.ChannelId);
                eventQueue.Dispose();
            }
        }
    }

    private List<RealTimeCameraChannel> UpdateSubscriptionToChannels(List<RealTimeCameraChannel> oldOnvifCompatibleChannels)
    {
        var onvifCompatibleChannels = _onvifChannelProvider.GetOnvifCompatibleRtChannels().ToList();

        // Except uses default equality. With old {A,B} and new {B,C}, A is detached, C gets a new
        // queue with capacity 100, and {B,C} is returned.
        var channelsToUnSubscribe = oldOnvifCompatibleChannels.Except(onvifCompatibleChannels);
        var channelsToSubscribe = onvifCompatibleChannels.Except(oldOnvifCompatibleChannels);

        UnsubscribeFromChannels(channelsToUnSubscribe);
        foreach (var channel in channelsToSubscribe)
        {
            var eventQueue = new DataQueue<CoreEvent>(100, false, false);
            channel.AttachEventQueue(_subscriberId, eventQueue);
            _channelEventQueues.Add(channel.ChannelId, eventQueue);
        }

        return onvifCompatibleChannels;
    }

    private void DistributeQueuedEvents()
    {
        foreach (var queue in _channelEventQueues)
        {
            try
            {
                var coreEvents = queue.Value.DequeueAll();
                if (coreEvents == null)
                {
                    continue;
                }

                foreach (var coreEvent in coreEvents)
                {
                    string[] onvifEventTopics;
					if (IsEventCompatibleWithOnvifServer(coreEvent.RawEvent, out onvifEventTopics))
                    {
                        RaiseOnvifCompatibleEventReceived(coreEvent, onvifEventTopics);
					}
                }
            }
            catch (Exception e)
            {
                string msg = string.Format("Error while distributing events from ONVIF server, channelId {0}",
                    queue.Key);
                OnvifLog.LogInfoException(e, msg);
            }
        }
    }

    private void RaiseOnvifCompatibleEventReceived(CoreEvent coreEvent, string[] onvifEventTopics)
    {
        var args = new OnvifCompatibleEventArgs(coreEvent, onvifEventTopics);
        // Handlers run synchronously on the worker thread, so a slow handler delays polling of
        // every queue.
        EventReceived?.Invoke(this, args);
    }
}
