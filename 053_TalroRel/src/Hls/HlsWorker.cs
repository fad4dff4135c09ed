using System;
using System.Collections.Generic;
using System.Threading;
using CommonTools.DataQueue;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;
using TalroRel.Hls.FFmpeg;
using TalroRel.Hls.FFmpeg.Interop;
using TalroRel.Utils;

namespace TalroRel.Hls
{
    public class HlsException : Exception
    {
        public HlsException(string message)
            : base(message)
        {
        }
    }

    /// <summary>What an HLS session is made from: channel, user, live stream or archive position and speed.</summary>
    public class HlsWorkerParameters
    {
        public HlsWorkerParameters(string playListName, string logPrefix, User user, StreamTypes streamType, bool isArchiveMode,
            bool archiveIsForward, double archiveSpeed, DateTime archiveStartTime, bool needPlaySound)
        {
            PlayListName = playListName;
            LogPrefix = logPrefix;
            User = user;
            StreamType = streamType;
            IsArchiveMode = isArchiveMode;
            ArchiveIsForward = archiveIsForward;
            ArchiveSpeed = archiveSpeed;
            ArchiveStartTime = archiveStartTime;
            NeedPlaySound = needPlaySound;
        }

        public Guid ChannelId { get; set; }

        public string PlayListName { get; private set; }

        public string LogPrefix { get; private set; }

        public User User { get; private set; }

        public StreamTypes StreamType { get; private set; }

        public bool IsArchiveMode { get; private set; }

        public bool ArchiveIsForward { get; private set; }

        public double ArchiveSpeed { get; private set; }

        public DateTime ArchiveStartTime { get; private set; }

        public bool NeedPlaySound { get; private set; }

        public string GetDebugStr()
        {
            return string.Format("channel {0}, user {1}, stream {2}, archive {3} (start {4:o}, speed {5}, forward {6}), playlist {7}",
                ChannelId, User == null ? string.Empty : User.Name, StreamType, IsArchiveMode, ArchiveStartTime, ArchiveSpeed, ArchiveIsForward, PlayListName);
        }
    }

    /// <summary>An HLS output as a request gets it, and how long it stays available.</summary>
    public class HlsDataWithLifeTime
    {
        private readonly HlsTimeStampStorage _storage;
        private readonly string _name;

        public HlsDataWithLifeTime(byte[] bytes, HlsTimeStampStorage storage, string name)
        {
            Bytes = bytes;
            _storage = storage;
            _name = name;
            LifeTimeSeconds = storage.GetLifeTimeSeconds(name);
        }

        /// <summary>Null when the output does not exist (yet, or any more).</summary>
        public byte[] Bytes { get; private set; }

        public double LifeTimeSeconds { get; private set; }

        /// <summary>Restarts the output's lifetime (after it was delivered).</summary>
        public void SetStartTicks(int ticks)
        {
            _storage.SetStartTicks(_name, ticks);
        }
    }

    /// <summary>
    /// One HLS session: the channel's H.264 frames (live from its stream, or the archive from the requested
    /// time) go through the FFmpeg wrapper's segmenter into 2-second MPEG-TS segments and a playlist of the last
    /// five; the outputs are kept in memory for the session's requests, a segment for 30 s after it was made or
    /// last delivered.
    /// </summary>
    internal class HlsWorker : IHlsResultCallback, IArchiveFramesDistributor, IDisposable
    {
        public enum HlsTypes
        {
            PlayList,
            TransportStream,
        }

        private const double SegmentSeconds = 2;
        private const int PlayListWindow = 5;
        private const double SegmentLifeTimeSeconds = 30;

        private readonly IArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        private readonly GatewayRtChannelProvider _channelProvider;
        private readonly HlsWorkerParameters _parameters;
        private readonly Guid _queueId = Guid.NewGuid();
        private readonly DataQueue<FrameRef> _queue = new DataQueue<FrameRef>(100);
        private readonly ManualResetEvent _firstPortion = new ManualResetEvent(false);
        private readonly Dictionary<string, byte[]> _segments = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly HlsTimeStampStorage _storage = new HlsTimeStampStorage(SegmentLifeTimeSeconds);
        private readonly HlsLogger _logger = new HlsLogger();
        private CustomIoFabric _fabric;
        private IntPtr _segmenter;
        private RealTimeCameraChannel _channel;
        private IArchiveFramesReceiver _archiveReceiver;
        private Thread _thread;
        private volatile bool _stopped;
        private byte[] _playList;
        private DateTime _firstFrameTime = DateTime.MinValue;
        private long _lastPtsMs = -1;

        public HlsWorker(IArchiveFramesReceiverFabric archiveFramesReceiverFabric, GatewayRtChannelProvider channelProvider, HlsWorkerParameters parameters)
        {
            _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
            _channelProvider = channelProvider;
            _parameters = parameters;
            _logger.LogPrefix = parameters.LogPrefix;
        }

        public DateTime LastAccessUtc { get; private set; }

        public void Start()
        {
            LastAccessUtc = DateTime.UtcNow;
            _fabric = new CustomIoFabric(this, _parameters.PlayListName, _storage);
            _segmenter = Testff.SegmenterOpen(_fabric.GetCustomIoFabricPtr(), _parameters.PlayListName, SegmentSeconds, PlayListWindow);
            if (_parameters.IsArchiveMode)
            {
                var receiverParams = new ArchiveFramesReceiverParams(Guid.NewGuid(), _parameters.ChannelId,
                    new FrameLink(_parameters.ChannelId, _parameters.ArchiveStartTime.ToUniversalTime(), null), null, Guid.NewGuid(),
                    _parameters.ArchiveIsForward, _parameters.ArchiveSpeed, true, false, false, false, Gardalor.NewArchive.SearchTypes.None, false);
                _archiveReceiver = _archiveFramesReceiverFabric.GetFramesReceiver(receiverParams, this, 100, _parameters.User);
                _archiveReceiver.Start();
            }
            else
            {
                _channel = _channelProvider.FindRealTimeCameraChannelForUser(_parameters.ChannelId, _parameters.User);
                if (_channel == null)
                    throw new HlsException("No channel " + _parameters.ChannelId);
                _channel.AttachFrameQueue(_parameters.StreamType.ToChannelStreamTypeVideo(), _queueId, _queue);
            }
            _thread = new Thread(Run) { IsBackground = true, Name = "HLS " + _parameters.PlayListName };
            _thread.Start();
        }

        public bool WaitFirstPortion(int timeoutMs)
        {
            // The request that waits is using the session: it is not idle before the wait ends.
            LastAccessUtc = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            var arrived = _firstPortion.WaitOne(timeoutMs);
            LastAccessUtc = DateTime.UtcNow;
            return arrived;
        }

        public HlsDataWithLifeTime GetHlsDataWithLifeTime(HlsTypes type, string name)
        {
            LastAccessUtc = DateTime.UtcNow;
            byte[] bytes;
            lock (_segments)
            {
                if (type == HlsTypes.PlayList)
                    bytes = _playList;
                else
                    _segments.TryGetValue(name, out bytes);
            }
            return new HlsDataWithLifeTime(bytes, _storage, name);
        }

        public void OnResult(string name, IoType ioType, byte[] data)
        {
            lock (_segments)
            {
                if (ioType == IoType.PlayList)
                {
                    _playList = data;
                    _storage.SetStartTicks(name, Environment.TickCount);
                }
                else
                    _segments[name] = data;
                foreach (var expired in _storage.RemoveExpired())
                    _segments.Remove(expired);
            }
            _logger.DebugLogInfo("HLS output {0}, {1} bytes", name, data.Length);
            if (ioType == IoType.PlayList)
                _firstPortion.Set();
        }

        /// <summary>The archive's frames come here; the end of the archive ends the stream.</summary>
        public bool Distribute(Guid channelId, ArchiveFrameData data)
        {
            if (_stopped)
                return false;
            if (data.frame != null)
                _queue.Enqueue(data.frame.GetCopy());
            if (data.EnqOfArchive != null)
                _stopped = true;
            return true;
        }

        private void Run()
        {
            try
            {
                while (!_stopped || _queue.HasData)
                {
                    using (var frame = _queue.Dequeue(1000))
                    {
                        if (frame == null || !frame.FrameWrapper.IsH264())
                            continue;
                        var accessUnit = GetAccessUnit(frame);
                        if (Testff.SegmenterWrite(_segmenter, accessUnit, accessUnit.Length, GetPtsMs(frame.FrameWrapper.TimeStamp), frame.FrameWrapper.IsIFrame() ? 1 : 0) == 0)
                            _logger.LogInfo("The segmenter refused a frame");
                    }
                }
            }
            catch (Exception e)
            {
                HlsLogger.LogException(e, "HLS worker " + _parameters.PlayListName);
            }
        }

        /// <summary>The frame's data; a key frame gets its SPS and PPS in front, which every segment needs.</summary>
        private static byte[] GetAccessUnit(FrameRef frame)
        {
            var data = frame.FrameWrapper.UndecodedRefData;
            var iFrame = frame.FrameWrapper.Frame as RawH264IFrame;
            var init = iFrame == null ? null : iFrame.SpecInitData;
            var au = new byte[(init == null ? 0 : init.Length) + data.Length];
            if (init != null)
                Buffer.BlockCopy(init, 0, au, 0, init.Length);
            Buffer.BlockCopy(data.Buffer, data.Offset, au, au.Length - data.Length, data.Length);
            return au;
        }

        /// <summary>Milliseconds from the first frame, divided by the archive speed; never going back (one 40 ms step instead).</summary>
        private long GetPtsMs(DateTime timestamp)
        {
            if (_firstFrameTime == DateTime.MinValue)
                _firstFrameTime = timestamp;
            double speed = _parameters.IsArchiveMode && _parameters.ArchiveSpeed > 0 ? _parameters.ArchiveSpeed : 1;
            var pts = (long)((timestamp - _firstFrameTime).TotalMilliseconds / speed);
            if (_lastPtsMs >= 0 && pts <= _lastPtsMs)
                pts = _lastPtsMs + 40;
            _lastPtsMs = pts;
            return pts;
        }

        public void Dispose()
        {
            _stopped = true;
            if (_thread != null)
                _thread.Join(5000);
            if (_channel != null)
                _channel.FullDetachFrameQueue(_queueId);
            if (_archiveReceiver != null)
            {
                _archiveReceiver.Stop();
                _archiveReceiver.Dispose();
            }
            if (_segmenter != IntPtr.Zero)
                Testff.SegmenterClose(_segmenter);
            _segmenter = IntPtr.Zero;
            if (_fabric != null)
                _fabric.Dispose();
            _queue.Dispose();
        }
    }

    /// <summary>The HLS sessions of the gateway; a session that no request asked for in a minute is closed.</summary>
    internal static class HlsWorkersCache
    {
        private static readonly TimeSpan IdleTime = TimeSpan.FromMinutes(1);
        private static readonly Dictionary<Guid, HlsWorker> Workers = new Dictionary<Guid, HlsWorker>();
        private static readonly Timer Cleaner = new Timer(_ => RemoveIdle(), null, 10000, 10000);

        public static void CrateHlsWorker(IArchiveFramesReceiverFabric archiveFramesReceiverFabric, GatewayRtChannelProvider channelProvider,
            HlsWorkerParameters parameters, Guid sessionId)
        {
            var worker = new HlsWorker(archiveFramesReceiverFabric, channelProvider, parameters);
            worker.Start();
            lock (Workers)
                Workers[sessionId] = worker;
        }

        public static HlsWorker GetHlsWorker(Guid sessionId)
        {
            lock (Workers)
            {
                HlsWorker worker;
                if (!Workers.TryGetValue(sessionId, out worker))
                    throw new HlsException("No HLS session " + sessionId.ToString("N"));
                return worker;
            }
        }

        private static void RemoveIdle()
        {
            var idle = new List<HlsWorker>();
            lock (Workers)
            {
                foreach (var pair in new List<KeyValuePair<Guid, HlsWorker>>(Workers))
                {
                    if (DateTime.UtcNow - pair.Value.LastAccessUtc > IdleTime)
                    {
                        Workers.Remove(pair.Key);
                        idle.Add(pair.Value);
                    }
                }
            }
            foreach (var worker in idle)
                worker.Dispose();
        }
    }

    /// <summary>Logs the outputs of the wrapper's self-test.</summary>
    internal class HlsResultTest : IHlsResultCallback
    {
        public void OnResult(string name, IoType ioType, byte[] data)
        {
            new HlsLogger().LogInfo("Self-test output {0} ({1}): {2} bytes", name, ioType, data.Length);
        }
    }
}
