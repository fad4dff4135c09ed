using Gardalor.IpDevices.IO;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>Sets the level of a digital output (the name the I/O test and the server's command give RawSetDigitalOutputCommand).</summary>
    public class SetDigitalOutputCommand : RawSetDigitalOutputCommand
    {
        public SetDigitalOutputCommand(int portId, int value)
            : base(portId, value)
        {
        }
    }

    /// <summary>Asks the device for its digital outputs' capabilities; it answers with a DigitalOutputsCapabilitiesEvent.</summary>
    public class GetCapabilitiesDigitalOutputCommand : RawDigitalOutputsCommand
    {
    }

    /// <summary>Asks the device for the levels of its outputs; it answers with a DeviceOutputSignalLevelChangedEvent for each output.</summary>
    public class GetOutputsStatesCommand : RawDigitalOutputsCommand
    {
    }

    /// <summary>The answer to GetCapabilitiesDigitalOutputCommand: what the device's digital outputs can do.</summary>
    public class DigitalOutputsCapabilitiesEvent : RawEvent
    {
        public DigitalOutputsCapabilitiesEvent(DigitalOutputsCapabilities capabilities)
        {
            Capabilities = capabilities;
        }

        public DigitalOutputsCapabilities Capabilities { get; private set; }
    }
}
