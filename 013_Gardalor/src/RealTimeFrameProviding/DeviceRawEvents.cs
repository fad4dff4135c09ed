using Gardalor.IpDevices.Events;
using DeviceStreamTypes = Gardalor.IpDevices.ChannelStreamTypes;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>A device's event about some of its streams, as the channel passes it on (the streams in a mask).</summary>
    public abstract class DeviceStreamRawEvent : RawEvent
    {
        public DeviceStreamTypes StreamTypesMask;
    }

    /// <summary>The device is being connected to (ConnectionAttemptDeviceEvent).</summary>
    public class DeviceConnectionAttemptEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The connection to the device is closed (DisconnectingDeviceEvent).</summary>
    public class DeviceDisconnectingEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The device is connected (EstablishedPhysicalConnectionDeviceEvent).</summary>
    public class DeviceEstablishedPhysicalConnectionEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The connection gives no data (NoDataConnectionDeviceEvent).</summary>
    public class DeviceNoDataConnectionEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The device will be connected to again (NextConnectionAttemptWillBeDeviceEvent).</summary>
    public class DeviceNextConnectionAttemptWillBeEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The data of the device could not be received (ReceiveDataUnknownErrorDeviceEvent).</summary>
    public class DeviceReceiveDataUnknownErrorEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The device could not be connected to (ConnectionUnknownErrorDeviceEvent).</summary>
    public class DeviceConnectionUnknownErrorEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The device refused the login (UnauthorizedErrorDeviceEvent).</summary>
    public class DeviceUnauthorizedErrorEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>Packets of the stream were lost (PacketLostEvent).</summary>
    public class PacketLostDeviceEvent : DeviceStreamRawEvent
    {
        public int PayloadType;
    }

    /// <summary>An input of the device changed its level (InputSignalLevelChangedDeviceEvent).</summary>
    public class DeviceInputSignalLevelChangedEvent : RawEvent
    {
        public int PortId;
        public bool PortValue;
    }

    /// <summary>An output of the device has its level (OutputSignalLevelChangedDeviceEvent).</summary>
    public class DeviceOutputSignalLevelChangedEvent : RawEvent
    {
        public int PortId;
        public bool PortValue;
    }

    public static class IpDeviceEventConverter
    {
        /// <summary>The channel's event of a device's event; null for a device event that has none.</summary>
        public static RawEvent Convert(this IpDeviceEvent deviceEvent)
        {
            var streamEvent = deviceEvent as StreamTypeRelatedDeviceEvent;
            DeviceStreamRawEvent result = null;
            if (deviceEvent is ConnectionAttemptDeviceEvent)
                result = new DeviceConnectionAttemptEvent();
            else if (deviceEvent is DisconnectingDeviceEvent)
                result = new DeviceDisconnectingEvent();
            else if (deviceEvent is EstablishedPhysicalConnectionDeviceEvent)
                result = new DeviceEstablishedPhysicalConnectionEvent();
            else if (deviceEvent is NoDataConnectionDeviceEvent)
                result = new DeviceNoDataConnectionEvent();
            else if (deviceEvent is NextConnectionAttemptWillBeDeviceEvent)
                result = new DeviceNextConnectionAttemptWillBeEvent();
            else if (deviceEvent is ReceiveDataUnknownErrorDeviceEvent)
                result = new DeviceReceiveDataUnknownErrorEvent();
            else if (deviceEvent is ConnectionUnknownErrorDeviceEvent)
                result = new DeviceConnectionUnknownErrorEvent();
            else if (deviceEvent is UnauthorizedErrorDeviceEvent)
                result = new DeviceUnauthorizedErrorEvent();
            else if (deviceEvent is PacketLostEvent)
                result = new PacketLostDeviceEvent { PayloadType = ((PacketLostEvent)deviceEvent).PayloadType };
            if (result != null)
            {
                result.StreamTypesMask = streamEvent.StreamTypesMask;
                return result;
            }

            var input = deviceEvent as InputSignalLevelChangedDeviceEvent;
            if (input != null)
                return new DeviceInputSignalLevelChangedEvent { PortId = input.PortId, PortValue = input.PortValue };
            var output = deviceEvent as OutputSignalLevelChangedDeviceEvent;
            if (output != null)
                return new DeviceOutputSignalLevelChangedEvent { PortId = output.PortId, PortValue = output.PortValue };
            return null;
        }
    }
}
