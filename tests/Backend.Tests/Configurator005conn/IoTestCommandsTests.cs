using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Events;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Configurator005conn
{
    /// <summary>
    /// The camera tab's I/O test (IoTest) below its view: the live channel gets a device-command processor with the
    /// camera's outputs' controller and an event receiver, as IoTest.Initialize wires them; its buttons' commands
    /// reach the outputs, and what the camera answers or reports comes back through the channel's event queue.
    /// </summary>
    public class IoTestCommandsTests
    {
        [Fact]
        public void OutputCommandsReachTheCameraAndItsAnswersAndInputsComeBackAsChannelEvents()
        {
            var camera = new CameraWithOutputs();
            var channel = new RealTimeCameraChannel(true, false) { CameraService = camera, ChannelId = Guid.NewGuid() };
            var processor = new ServerCommandProcessor(channel);
            channel.CommandProcessor = processor;
            processor.IpDeviceCommandsService.SetDigitalOutputsController(camera.GetDigitalOutputsController());
            channel.EventReceiver = new ServerEventReceiver(Guid.NewGuid());
            processor.IpDeviceCommandsService.EventReceiver = channel.EventReceiver;
            channel.EventReceiver.Start();
            channel.StartEventsProcessing();
            var queue = new ChannelEventQueue(100);
            channel.AttachEventQueue(Guid.NewGuid(), queue);

            channel.ExecCommand(new SetDigitalOutputCommand(9, 1), true);
            Assert.Equal(new[] { "9=1" }, camera.Outputs.Calls);

            channel.ExecCommand(new GetCapabilitiesDigitalOutputCommand(), true);
            var capabilities = Assert.IsType<DigitalOutputsCapabilitiesEvent>(queue.Dequeue().RawEvent);
            Assert.True(capabilities.Capabilities.OutputsStatesRequestSupported);
            Assert.Equal(4, capabilities.Capabilities.OutputsCount);

            channel.ExecCommand(new GetOutputsStatesCommand(), true);
            var states = new[] { queue.Dequeue(), queue.Dequeue() }.Select(e => Assert.IsType<DeviceOutputSignalLevelChangedEvent>(e.RawEvent)).ToList();
            Assert.Equal(new[] { "1=False", "9=True" }, states.Select(s => s.PortId + "=" + s.PortValue));

            camera.RaiseInput(2, 1);
            var input = queue.Dequeue();
            var inputEvent = Assert.IsType<DeviceInputSignalLevelChangedEvent>(input.RawEvent);
            Assert.Equal(2, inputEvent.PortId);
            Assert.True(inputEvent.PortValue);
            Assert.True(input.ChannelState.GetInputStatesCopy()[2]);
            Assert.Null(queue.Dequeue());
        }

        /// <summary>A camera with four outputs whose levels it keeps (ports as the commands number them).</summary>
        private sealed class CameraWithOutputs : ICameraServiceProvider
        {
            public readonly OutputsController Outputs = new OutputsController();

            public event NewRawFrameEventHandler NewRawFrame;
            public event NewRawEventHandler NewEvent;

            public void RaiseInput(int port, int level) => NewEvent?.Invoke(this, new NewEventEventArgs(new InputSignalLevelChangedDeviceEvent(port, level)));

            public IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state) { throw new NotSupportedException(); }
            public DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult) { throw new NotSupportedException(); }
            public bool IsStreamActive(ChannelStreamTypes streamType) => false;
            public void StartStream(ChannelStreamTypes channelStreamType) { }
            public void StopStream(ChannelStreamTypes channelStreamType) { }
            public void SendSound(RawSoundFrame frame) { }
            public IPtzController GetPtzController() => null;
            public IDigitalOutputsController GetDigitalOutputsController() => Outputs;
            public IDeviceArchiveController GetDeviceArchiveController() => null;
            public void Release() { }
        }

        private sealed class OutputsController : IDigitalOutputsController
        {
            public readonly List<string> Calls = new List<string>();
            private readonly SortedDictionary<int, int> _levels = new SortedDictionary<int, int> { { 1, 0 } };

            public void Reinitialization() { }
            public void CleanUp() { }
            public DigitalOutputsCapabilities GetCapabilities() => new DigitalOutputsCapabilities { OutputsCount = 4, OutputsStatesRequestSupported = true };

            public void SetOutput(int portId, int value)
            {
                Calls.Add(portId + "=" + value);
                _levels[portId] = value;
            }

            public void SetOutput(int portId, DigitalImpulse[] pulses) { throw new NotSupportedException(); }
            public List<DigitalPort> GetOutputsStates() => _levels.Select(p => new DigitalPort(p.Key, p.Value)).ToList();
        }
    }
}
