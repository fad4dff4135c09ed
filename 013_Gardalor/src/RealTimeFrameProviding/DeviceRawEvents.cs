using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices.Events;
using DeviceStreamTypes = Gardalor.IpDevices.ChannelStreamTypes;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>A device's event about some of its streams, as the channel passes it on (the streams in a mask).</summary>
    [Serializable]
    public abstract class DeviceStreamRawEvent : RawEvent
    {
        public DeviceStreamTypes StreamTypesMask;
    }

    /// <summary>The device is being connected to (ConnectionAttemptDeviceEvent).</summary>
    [Serializable]
    [Guid("6CB6C140-380C-4D8E-A183-4E2DA758A092")]
    public class DeviceConnectionAttemptEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The connection to the device is closed (DisconnectingDeviceEvent).</summary>
    [Serializable]
    [Guid("1803BAD4-5A8A-495C-9108-A48FA9781C1F")]
    public class DeviceDisconnectingEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The device is connected (EstablishedPhysicalConnectionDeviceEvent).</summary>
    [Serializable]
    [Guid("2714F730-2DDE-470C-8528-A63A2AEA449E")]
    public class DeviceEstablishedPhysicalConnectionEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The connection gives no data (NoDataConnectionDeviceEvent).</summary>
    [Serializable]
    [Guid("3E470CFC-966C-4016-BE4B-CCA6D921488B")]
    public class DeviceNoDataConnectionEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The device will be connected to again (NextConnectionAttemptWillBeDeviceEvent).</summary>
    [Serializable]
    [Guid("6C8ACF2C-BAB2-4AA6-9B22-6EF489E76A05")]
    public class DeviceNextConnectionAttemptWillBeEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The data of the device could not be received (ReceiveDataUnknownErrorDeviceEvent).</summary>
    [Serializable]
    [Guid("A2072443-98F3-4023-856B-9DE83A8FBE01")]
    public class DeviceReceiveDataUnknownErrorEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The device could not be connected to (ConnectionUnknownErrorDeviceEvent).</summary>
    [Serializable]
    [Guid("CA3B918E-CB6A-40CE-B2D2-8858BE042721")]
    public class DeviceConnectionUnknownErrorEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>The device refused the login (UnauthorizedErrorDeviceEvent).</summary>
    [Serializable]
    [Guid("4A428687-D186-4F90-9184-C477BAD6670E")]
    public class DeviceUnauthorizedErrorEvent : DeviceStreamRawEvent
    {
    }

    /// <summary>Packets of the stream were lost (PacketLostEvent).</summary>
    [Serializable]
    [Guid("036F9760-AB5C-4562-85EB-FD65625714ED")]
    public class PacketLostDeviceEvent : DeviceStreamRawEvent
    {
        public int PayloadType;
    }

    /// <summary>An input of the device changed its level (InputSignalLevelChangedDeviceEvent).</summary>
    [Serializable]
    [Guid("2AB3603E-CC14-4548-9C87-D733F466E1F6")]
    public class DeviceInputSignalLevelChangedEvent : RawEvent
    {
        public int PortId;
        public bool PortValue;
    }

    /// <summary>An output of the device has its level (OutputSignalLevelChangedDeviceEvent).</summary>
    [Serializable]
    [Guid("9F531FA5-B6EE-4334-A388-03109E228288")]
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
