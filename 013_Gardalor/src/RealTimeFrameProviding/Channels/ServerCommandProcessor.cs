using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.Tour;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>The channel's events as the server (or a configurator's test view) receives them: its own, its device's, its analysts'.</summary>
    public class ServerEventReceiver : ChannelEventReceiver
    {
        public ServerEventReceiver(Guid channelId)
            : base(channelId)
        {
        }

        /// <summary>An event that the server distributes to the channel.</summary>
        public void AddCoreEvent(CoreEvent coreEvent) => ReceiveEvent(coreEvent.RawEvent);
    }

    /// <summary>The commands to a channel's device: PTZ and outputs through the device's controllers.</summary>
    public class ServerCommandProcessor : IChannelCommandProcessor
    {
        public ServerCommandProcessor(RealTimeCameraChannel channel)
        {
            Channel = channel;
            IpDeviceCommandsService = new IpDeviceCommandsService();
        }

        public RealTimeCameraChannel Channel { get; private set; }

        public IpDeviceCommandsService IpDeviceCommandsService { get; private set; }

        public void ExecCommand(RawChannelCommand command, bool waitResult) => IpDeviceCommandsService.Execute(command);
    }

    /// <summary>
    /// The device's controllers that a channel's commands go to, and the channel's PTZ tours. The digital-output
    /// commands are carried out on the outputs' controller; what the device answers goes to the event receiver.
    /// </summary>
    public class IpDeviceCommandsService
    {
        private readonly PtzService _ptzService = new PtzService();

        public ChannelEventReceiver EventReceiver { get; set; }

        public IPtzController PtzController { get; private set; }

        public IDigitalOutputsController DigitalOutputsController { get; private set; }

        public void SetPtzController(IPtzController controller, List<PtzTour> tours, RotationModes mainRotation, RotationModes altRotation)
        {
            PtzController = controller;
            _ptzService.SetTours(tours);
        }

        public void SetDigitalOutputsController(IDigitalOutputsController controller) => DigitalOutputsController = controller;

        public PtzService GetPtzService() => _ptzService;

        public void Execute(RawChannelCommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");
            Logger.LogInfo("Channel " + (EventReceiver == null ? Guid.Empty : EventReceiver.ChannelId) + " command " + command.GetType().Name);
            var outputs = DigitalOutputsController;
            if (outputs == null || !(command is RawDigitalOutputsCommand))
                return;
            if (command is RawSetDigitalOutputCommand set)
            {
                outputs.SetOutput(set.PortId, set.Value);
            }
            else if (command is RawSetDigitalPulsesCommand pulses)
            {
                outputs.SetOutput(pulses.PortId, pulses.Pulses);
            }
            else if (command is GetCapabilitiesDigitalOutputCommand)
            {
                Answer(new DigitalOutputsCapabilitiesEvent(outputs.GetCapabilities()));
            }
            else if (command is GetOutputsStatesCommand)
            {
                foreach (DigitalPort port in outputs.GetOutputsStates() ?? new List<DigitalPort>())
                    Answer(new DeviceOutputSignalLevelChangedEvent { PortId = port.Index, PortValue = port.Value != 0 });
            }
        }

        private void Answer(RawEvent rawEvent)
        {
            EventReceiver?.ReceiveEvent(rawEvent);
        }
    }
}
