using System;
using Gardalor.Events;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>The parts of the system that raise system events.</summary>
    public enum SystemInitiatorTypes
    {
        UNDEFINED = 0,
        System,
        Server,
        ApplicationServer,
        SystemApp,
        AlarmMonitor,
        Watchdog
    }

    /// <summary>A part of the system that raised an event.</summary>
    [Serializable]
    public class SystemEventInitiator : EventInitiator
    {
        public SystemEventInitiator(SystemInitiatorTypes systemInitiatorType)
            : base(EventInitiatorTypes.System, Guid.Empty)
        {
            SystemInitiatorType = systemInitiatorType;
        }

        public SystemInitiatorTypes SystemInitiatorType { get; private set; }

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(SystemInitiatorType.ToString());
        }

        public override bool Equals(EventInitiator other)
        {
            var system = other as SystemEventInitiator;
            return system != null && base.Equals(other) && system.SystemInitiatorType == SystemInitiatorType;
        }
    }

    public static class EventInitiatorFactory
    {
        public static EventInitiator GetInitiator(SystemInitiatorTypes initiatorType)
        {
            return new SystemEventInitiator(initiatorType);
        }

        /// <summary>Lets go of what a server's start held of the initiators: nothing is kept, each initiator is made when asked.</summary>
        public static void Release(Guid serverId)
        {
        }
    }

    /// <summary>A message of a channel to show in the clients' alarm monitors.</summary>
    [Serializable]
    public class ShowInAlarmMonitorEvent : RawEvent
    {
        public ShowInAlarmMonitorEvent(Guid channelId, string message)
        {
            ChannelId = channelId;
            Message = message;
        }

        [EventFieldIsUsedInHttpApi]
        public Guid ChannelId;

        [EventFieldIsUsedInHttpApi]
        public string Message;

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Message ?? string.Empty);
        }
    }

    /// <summary>New server settings are being applied at a client's request.</summary>
    [Serializable]
    public class ServerConfigApplyEvent : RawEvent
    {
        public ServerConfigApplyEvent(System.Net.IPAddress clientIp)
        {
            ClientIp = clientIp == null ? null : clientIp.ToString();
        }

        [EventFieldIsUsedInHttpApi]
        public string ClientIp;

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(ClientIp ?? string.Empty);
        }
    }
}
