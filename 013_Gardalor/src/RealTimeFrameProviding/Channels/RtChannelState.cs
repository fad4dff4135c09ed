using System;
using System.Collections.Generic;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The state of a live channel: the state of each of its streams, whether its archive records, whether its
    /// analog camera is connected. The channel keeps the stream states; the server sets the rest.
    /// </summary>
    public class RtChannelState
    {
        private readonly object _sync = new object();
        private readonly Dictionary<ChannelStreamTypes, StreamState> _streams = new Dictionary<ChannelStreamTypes, StreamState>();
        private readonly Dictionary<int, bool> _inputs = new Dictionary<int, bool>();

        public bool ArchiveRec { get; set; }

        public bool IsAnalogCameraConnected { get; set; }

        /// <summary>The state of the stream; Stopped for a stream that never ran.</summary>
        public StreamState GetStreamState(ChannelStreamTypes streamType)
        {
            lock (_sync)
            {
                StreamState state;
                return _streams.TryGetValue(streamType, out state) ? state : StreamState.Stopped;
            }
        }

        public void SetStreamState(ChannelStreamTypes streamType, StreamState state)
        {
            lock (_sync)
                _streams[streamType] = state;
        }

        public Dictionary<ChannelStreamTypes, StreamState> GetStreamStateCopy()
        {
            lock (_sync)
                return new Dictionary<ChannelStreamTypes, StreamState>(_streams);
        }

        /// <summary>The last level that the device reported for its input (port numbers as the device gives them).</summary>
        public void SetInputState(int portId, bool value)
        {
            lock (_sync)
                _inputs[portId] = value;
        }

        /// <summary>The level of each input that the device reported, by port.</summary>
        public Dictionary<int, bool> GetInputStatesCopy()
        {
            lock (_sync)
                return new Dictionary<int, bool>(_inputs);
        }

        /// <summary>A copy that later changes of the channel do not touch (an event carries it).</summary>
        public RtChannelState Clone()
        {
            var copy = new RtChannelState { ArchiveRec = ArchiveRec, IsAnalogCameraConnected = IsAnalogCameraConnected };
            lock (_sync)
            {
                foreach (var pair in _streams)
                    copy._streams[pair.Key] = pair.Value;
                foreach (var pair in _inputs)
                    copy._inputs[pair.Key] = pair.Value;
            }
            return copy;
        }
    }
}
