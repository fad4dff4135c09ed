using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>Kinds of channel events that an event receiver lets through.</summary>
    [Flags]
    public enum ChannelEventTypes
    {
        None = 0,
        /// <summary>The channel lost its connection to the camera.</summary>
        ConnectToSourceLost = 1,
        /// <summary>Every other channel event.</summary>
        Other = 2,
        All = ConnectToSourceLost | Other
    }

    /// <summary>
    /// Where the events of one channel come in (from its camera, its device commands, its analysts) while it is
    /// active; the events that its types let through go on to its listeners (the channel's event queues). The
    /// server's and the gateway's receivers derive from it.
    /// </summary>
    public class ChannelEventReceiver
    {
        private readonly object _sync = new object();
        private ChannelEventTypes _types = ChannelEventTypes.All;
        private bool _active;

        public ChannelEventReceiver(Guid channelId)
        {
            ChannelId = channelId;
        }

        public Guid ChannelId { get; private set; }

        /// <summary>Raised with each event let through while the receiver is active.</summary>
        public event Action<RawEvent> EventReceived;

        public bool Active
        {
            get { lock (_sync) return _active; }
        }

        public virtual void Start()
        {
            lock (_sync)
                _active = true;
        }

        public virtual void Stop()
        {
            lock (_sync)
                _active = false;
        }

        /// <summary>Which kinds of events are let through from now on.</summary>
        public void ApplyChannelEventTypes(ChannelEventTypes types)
        {
            lock (_sync)
                _types = types;
        }

        /// <summary>Takes an event of the channel; it goes on if the receiver is active and lets its kind through.</summary>
        public void ReceiveEvent(RawEvent rawEvent)
        {
            if (rawEvent == null)
                return;
            ChannelEventTypes kind = GetEventType(rawEvent);
            lock (_sync)
            {
                if (!_active || (_types & kind) == 0)
                    return;
            }
            var handler = EventReceived;
            if (handler != null)
                handler(rawEvent);
        }

        /// <summary>The kind of an event; a receiver that knows its connection-loss events says so.</summary>
        protected virtual ChannelEventTypes GetEventType(RawEvent rawEvent)
        {
            return ChannelEventTypes.Other;
        }
    }

    /// <summary>Executes the commands of a channel (PTZ, outputs, events to generate) on its device or server.</summary>
    public interface IChannelCommandProcessor
    {
        /// <summary>With waitResult the call returns when the command has been carried out.</summary>
        void ExecCommand(RawChannelCommand command, bool waitResult);
    }
}
