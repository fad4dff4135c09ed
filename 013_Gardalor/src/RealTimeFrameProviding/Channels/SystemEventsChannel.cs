using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Gardalor.Util;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>A system or channel event handed to a subscriber.</summary>
    public class NewChannelEventEventArgs : EventArgs
    {
        public NewChannelEventEventArgs(CoreEvent chEvent)
        {
            ChEvent = chEvent;
        }

        public CoreEvent ChEvent { get; private set; }
    }

    public delegate void NewChannelEventEventHandler(object sender, NewChannelEventEventArgs ea);

    /// <summary>Who takes which system events: the event types (their GUIDs) selected, and the handler.</summary>
    public class SystemEventsSubscriber
    {
        public SystemEventsSubscriber(SelectedItems<Guid> eventTypes, NewChannelEventEventHandler handler)
        {
            EventTypes = eventTypes;
            Handler = handler;
        }

        public SelectedItems<Guid> EventTypes { get; private set; }

        public NewChannelEventEventHandler Handler { get; private set; }

        public bool Takes(CoreEvent coreEvent)
        {
            return EventTypes.All || EventTypes.Items.Contains(coreEvent.RawEvent.GetType().GUID);
        }
    }

    /// <summary>The system's events (those of no channel): who subscribes to them, and how one is raised.</summary>
    public interface IRealTimeSystemEventsChannel
    {
        /// <summary>Subscribes (again, under the same id: the new subscriber replaces the old).</summary>
        void SubscribeEvents(Guid subscriberId, SystemEventsSubscriber subscriber);

        void UnsubscribeEvents(Guid subscriberId);

        void GenerateSystemEventOnServer(CoreEvent coreEvent);
    }

    /// <summary>The system events as a client program has them.</summary>
    public interface IClientRealTimeSystemEventsChannel : IRealTimeSystemEventsChannel
    {
        /// <summary>A system event that reached the program: its subscribers get it.</summary>
        void ReceiveEvent(CoreEvent coreEvent);
    }

    /// <summary>
    /// A client's system events: the events that reach the program (ReceiveEvent) and those it raises go to the
    /// subscribers that take their type, each in the order of subscription.
    /// </summary>
    public class ClientRealTimeSystemEventsChannel : IClientRealTimeSystemEventsChannel
    {
        private readonly List<KeyValuePair<Guid, SystemEventsSubscriber>> _subscribers = new List<KeyValuePair<Guid, SystemEventsSubscriber>>();

        public void SubscribeEvents(Guid subscriberId, SystemEventsSubscriber subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => s.Key == subscriberId);
                _subscribers.Add(new KeyValuePair<Guid, SystemEventsSubscriber>(subscriberId, subscriber));
            }
        }

        public void UnsubscribeEvents(Guid subscriberId)
        {
            lock (_subscribers)
                _subscribers.RemoveAll(s => s.Key == subscriberId);
        }

        public void GenerateSystemEventOnServer(CoreEvent coreEvent)
        {
            ReceiveEvent(coreEvent);
        }

        public void ReceiveEvent(CoreEvent coreEvent)
        {
            List<SystemEventsSubscriber> takers;
            lock (_subscribers)
                takers = _subscribers.Select(s => s.Value).Where(s => s.Takes(coreEvent)).ToList();
            var args = new NewChannelEventEventArgs(coreEvent);
            foreach (var subscriber in takers)
            {
                try
                {
                    subscriber.Handler(this, args);
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "A system events subscriber failed");
                }
            }
        }
    }

    /// <summary>The events of real-time channels that a client takes (RealTimeCameraChannel.AttachEventQueue).</summary>
    public class ChannelEventQueue : DataQueue<CoreEvent>
    {
        public ChannelEventQueue(int capacity, bool isCapacityFixed = false)
            : base(capacity, isCapacityFixed)
        {
        }
    }

    /// <summary>A channel's command: the channel's server raises the event.</summary>
    public class GenerateEventCommand : RawChannelCommand
    {
        public GenerateEventCommand(CoreEvent coreEvent)
        {
            CoreEvent = coreEvent;
        }

        public CoreEvent CoreEvent { get; private set; }
    }

    /// <summary>The system's configuration changed on the server.</summary>
    [Serializable]
    [Guid("8F0A4D1E-2C51-4B83-9E3B-6A1D0C7F5B42")]
    public class CmnConfigChangedEvent : RawEvent
    {
        public CmnConfigChangedEvent(Guid configId, Guid revId)
        {
            ConfigId = configId;
            RevId = revId;
        }

        public Guid ConfigId { get; private set; }

        public Guid RevId { get; private set; }
    }
}
