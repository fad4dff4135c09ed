using System;
using System.Collections.Generic;
using System.Linq;
using CommonTools.DataQueue;
using Gardalor.Events;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The main server's channel of system events: the event queues attached to it (clients, the event archive) get
    /// each system event that the server distributes.
    /// </summary>
    public class ServerRealTimeSystemEventsChannel : IRealTimeSystemEventsChannel
    {
        private readonly object _sync = new object();
        private readonly Dictionary<Guid, IQueueWriter<CoreEvent>> _queues = new Dictionary<Guid, IQueueWriter<CoreEvent>>();
        private readonly ClientRealTimeSystemEventsChannel _subscribers = new ClientRealTimeSystemEventsChannel();

        public void SubscribeEvents(Guid subscriberId, SystemEventsSubscriber subscriber) => _subscribers.SubscribeEvents(subscriberId, subscriber);

        public void UnsubscribeEvents(Guid subscriberId) => _subscribers.UnsubscribeEvents(subscriberId);

        public void GenerateSystemEventOnServer(CoreEvent coreEvent) => AddCoreEvent(coreEvent);

        public void AttachEventQueue(Guid queueId, IQueueWriter<CoreEvent> queue)
        {
            if (queue == null)
                throw new ArgumentNullException("queue");
            lock (_sync)
                _queues[queueId] = queue;
        }

        public void DetachEventQueue(Guid queueId)
        {
            lock (_sync)
                _queues.Remove(queueId);
        }

        public void AddCoreEvent(CoreEvent coreEvent)
        {
            List<IQueueWriter<CoreEvent>> queues;
            lock (_sync)
                queues = _queues.Values.ToList();
            foreach (var queue in queues)
            {
                if (!queue.IsDisposed)
                    queue.Enqueue(coreEvent);
            }
            _subscribers.ReceiveEvent(coreEvent);
        }
    }

    /// <summary>The server has started.</summary>
    [Serializable]
    public class ServerStartedEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(string.Empty);
        }
    }

    /// <summary>The server is stopping.</summary>
    [Serializable]
    public class ServerStoppingEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(string.Empty);
        }
    }
}

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>The server's licence check failed (a message to the clients, with its code).</summary>
    [Serializable]
    public class ServerUcmMessageEvent : RawEvent
    {
        public ServerUcmMessageEvent(int code, Guid messageId)
        {
            Code = code;
            MessageId = messageId;
        }

        public int Code;

        public Guid MessageId;

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Code.ToString());
        }
    }

    /// <summary>The server's periodic licence validation failed.</summary>
    [Serializable]
    public class ServerFcmMessageEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(string.Empty);
        }
    }

    /// <summary>The hardware watchdog was found and reset the server's counter.</summary>
    [Serializable]
    public class WatchdogResetInvokedEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(string.Empty);
        }
    }

    /// <summary>The hardware watchdog does not answer.</summary>
    [Serializable]
    public class WatchdogNotRespondEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(string.Empty);
        }
    }

    /// <summary>The server's configuration changed.</summary>
    [Serializable]
    public class ServerConfigChangedEvent : RawEvent
    {
        public ServerConfigChangedEvent(string description)
        {
            Description = description;
        }

        public string Description;

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Description ?? string.Empty);
        }
    }
}
