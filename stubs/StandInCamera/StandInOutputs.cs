// STAND-IN for a camera's outputs (no camera can be had here): the stand-in camera's I/O stream, with two digital
// outputs. Setting an output keeps its level, and the camera reports the new level as its event
// (DeviceOutputSignalLevelChangedEvent), which reaches the channel's events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.IpDevices.IO;
using Gardalor.RealTimeFrameProviding;

namespace StandInCamera
{
    /// <summary>The I/O stream of the stand-in camera: connected until it is closed, the factory of its outputs' controller.</summary>
    public class OutputsStream : SubStream, IDigitalOutputsControllerFactory
    {
        private readonly Action<RawEvent> _raise;
        private readonly int[] _levels = new int[2];
        private volatile bool _closed;

        public OutputsStream(Action<RawEvent> raise)
            : base(new RealTimeFrameGrabber())
        {
            _raise = raise;
        }

        public IDigitalOutputsController CreateDigitalOutputsController() => new Outputs(this);

        protected override bool IsEndOfStream => _closed;

        protected override bool IsDeviceConnected() => true;

        protected override void Connect() => _closed = false;

        protected override void StartStreaming()
        {
            while (!_closed)
                Thread.Sleep(100);
        }

        protected override void WaitMs(int milliseconds) => Thread.Sleep(milliseconds);

        protected override void SendFinAck()
        {
        }

        protected override void Close() => _closed = true;

        protected override void Disconnect()
        {
        }

        private sealed class Outputs : IDigitalOutputsController
        {
            private readonly OutputsStream _stream;

            public Outputs(OutputsStream stream)
            {
                _stream = stream;
            }

            public void Reinitialization()
            {
            }

            public void CleanUp()
            {
            }

            public DigitalOutputsCapabilities GetCapabilities() =>
                new DigitalOutputsCapabilities { OutputsCount = _stream._levels.Length, OutputsStatesRequestSupported = true };

            public void SetOutput(int portId, int value)
            {
                lock (_stream._levels)
                    _stream._levels[portId] = value;
                _stream._raise(new DeviceOutputSignalLevelChangedEvent { PortId = portId, PortValue = value != 0 });
            }

            public void SetOutput(int portId, DigitalImpulse[] pulses) => throw new NotSupportedException("The stand-in camera's outputs take levels only");

            public List<DigitalPort> GetOutputsStates()
            {
                lock (_stream._levels)
                    return _stream._levels.Select((level, index) => new DigitalPort(index, level)).ToList();
            }
        }
    }
}
