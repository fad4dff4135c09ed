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
    /// The device's controllers that a channel's commands go to, and the channel's PTZ tours. The PTZ commands are
    /// carried out on the PTZ controller, the digital-output ones on the outputs' controller; what the device answers
    /// goes to the event receiver.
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
            if (command is RawPtzCommand ptz)
            {
                if (PtzController != null)
                    ExecutePtz(PtzController, ptz);
                return;
            }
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

        /// <summary>A PTZ command carried out on the device's PTZ controller (the signs of the steps and speeds give the direction).</summary>
        private static void ExecutePtz(IPtzController ptz, RawPtzCommand command)
        {
            switch (command)
            {
                case RawGoToPresetPtzCommand preset:
                    ptz.SetPresetPosition(preset.PresetIndex);
                    break;
                case RawGoHomePtzCommand _:
                    ptz.MoveToHome();
                    break;
                case RawStopPtzCommand _:
                    ptz.Stop();
                    break;
                case RawMovePtzCommand move:
                    ptz.StepMove(move.PanStep, move.TiltStep);
                    break;
                case RawStartMovePtzCommand startMove:
                    ptz.ContiniousMove(startMove.PanSpeed, startMove.TiltSpeed);
                    break;
                case RawZoomPtzCommand zoom:
                    if (zoom.ZoomStep >= 0)
                        ptz.StepZoomIn(zoom.ZoomStep);
                    else
                        ptz.StepZoomOut(-zoom.ZoomStep);
                    break;
                case RawStartZoomPtzCommand startZoom:
                    if (startZoom.ZoomSpeed >= 0)
                        ptz.ContiniousZoomIn(startZoom.ZoomSpeed);
                    else
                        ptz.ContiniousZoomOut(-startZoom.ZoomSpeed);
                    break;
                case RawMoveToPtzCommand moveTo:
                    ptz.MoveTo(new System.Drawing.Point((int)moveTo.Point.X, (int)moveTo.Point.Y),
                        new System.Drawing.Size((int)moveTo.FrameSize.Width, (int)moveTo.FrameSize.Height));
                    break;
                case RawShowRectPtzCommand showRect:
                    ptz.ShowRect(new System.Drawing.Rectangle((int)showRect.Rect.X, (int)showRect.Rect.Y, (int)showRect.Rect.Width, (int)showRect.Rect.Height),
                        new System.Drawing.Size((int)showRect.FrameSize.Width, (int)showRect.FrameSize.Height));
                    break;
                case RawSetAutoFoucsPtzCommand _:
                    ptz.SetAutoFocus();
                    break;
                case RawChangeFocusPtzCommand focus:
                    if (focus.FocusStep >= 0)
                        ptz.FocusFar(focus.FocusStep);
                    else
                        ptz.FocusNear(-focus.FocusStep);
                    break;
                case RawStartChangeFocusPtzCommand startFocus:
                    if (startFocus.Speed >= 0)
                        ptz.ContiniousFocusFar(startFocus.Speed);
                    else
                        ptz.ContiniousFocusNear(-startFocus.Speed);
                    break;
            }
        }

        private void Answer(RawEvent rawEvent)
        {
            EventReceiver?.ReceiveEvent(rawEvent);
        }
    }
}
