using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding.Statistics
{
    /// <summary>
    /// What a live stream brought lately (the frames of the last ten seconds as they came): rate, frame and
    /// key-frame intervals. A snapshot: it does not change afterwards.
    /// </summary>
    [Serializable]
    public class StreamStatistics
    {
        [Serializable]
        internal struct Sample
        {
            public DateTime ArrivalUtc;
            public int Bytes;
            public bool IsKeyFrame;
        }

        private readonly Sample[] _samples;
        private readonly DateTime _takenUtc;

        internal StreamStatistics(Sample[] samples, DateTime takenUtc)
        {
            _samples = samples;
            _takenUtc = takenUtc;
        }

        /// <summary>Bytes per second over the last five seconds; false when the stream brought nothing lately.</summary>
        public bool TryGetAvgFrameBitrate5Sec(out double bytesPerSecond)
        {
            bytesPerSecond = 0;
            if (_samples.Length == 0)
                return false;
            DateTime from = _takenUtc.AddSeconds(-5);
            bytesPerSecond = _samples.Where(s => s.ArrivalUtc >= from).Sum(s => (double)s.Bytes) / 5.0;
            return true;
        }

        /// <summary>Mean time between two frames, in milliseconds; needs two frames.</summary>
        public bool TryGetAvgFramesIntervalMs(out double intervalMs)
        {
            return TryGetMeanInterval(_samples, out intervalMs);
        }

        /// <summary>Mean time between two key frames (the group of pictures), in milliseconds; needs two key frames.</summary>
        public bool TryGetAvgGovIntervalMs(out double intervalMs)
        {
            return TryGetMeanInterval(_samples.Where(s => s.IsKeyFrame).ToArray(), out intervalMs);
        }

        /// <summary>
        /// The frame size of the stream. The live frames of this server carry no picture size (it is known only once a
        /// frame is decoded), so the statistics hold none and this is false: callers keep their default size.
        /// </summary>
        public bool TryGetStreamSize(out StreamSizeStatistic streamSize)
        {
            streamSize = null;
            return false;
        }

        private static bool TryGetMeanInterval(Sample[] samples, out double intervalMs)
        {
            intervalMs = 0;
            if (samples.Length < 2)
                return false;
            intervalMs = (samples[samples.Length - 1].ArrivalUtc - samples[0].ArrivalUtc).TotalMilliseconds / (samples.Length - 1);
            return true;
        }
    }

    /// <summary>The picture size of a stream's frames.</summary>
    public class StreamSizeStatistic
    {
        public StreamSizeStatistic(Int32Size size)
        {
            Size = size;
        }

        public Int32Size Size { get; private set; }
    }

    /// <summary>The statistics of the streams of a live channel, by stream type (a server sends them to its gateway).</summary>
    [Serializable]
    public class ChannelStatistics
    {
        private readonly Dictionary<ChannelStreamTypes, StreamStatistics> _streams;

        internal ChannelStatistics(Dictionary<ChannelStreamTypes, StreamStatistics> streams)
        {
            _streams = streams;
        }

        public bool TryGetStreamStatistics(ChannelStreamTypes streamType, out StreamStatistics statistics)
        {
            return _streams.TryGetValue(streamType, out statistics);
        }
    }

    /// <summary>Keeps the arrivals of one stream's frames for the last ten seconds.</summary>
    internal class StreamStatisticsCollector
    {
        private static readonly TimeSpan Window = TimeSpan.FromSeconds(10);
        private readonly Queue<StreamStatistics.Sample> _samples = new Queue<StreamStatistics.Sample>();

        public void Add(DateTime arrivalUtc, int bytes, bool isKeyFrame)
        {
            lock (_samples)
            {
                _samples.Enqueue(new StreamStatistics.Sample { ArrivalUtc = arrivalUtc, Bytes = bytes, IsKeyFrame = isKeyFrame });
                DropOld(arrivalUtc);
            }
        }

        public StreamStatistics Snapshot(DateTime nowUtc)
        {
            lock (_samples)
            {
                DropOld(nowUtc);
                return new StreamStatistics(_samples.ToArray(), nowUtc);
            }
        }

        private void DropOld(DateTime nowUtc)
        {
            while (_samples.Count > 0 && nowUtc - _samples.Peek().ArrivalUtc > Window)
                _samples.Dequeue();
        }
    }
}
