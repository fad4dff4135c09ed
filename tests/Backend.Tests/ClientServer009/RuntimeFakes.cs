using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace Backend.Tests.ClientServer009
{
    /// <summary>A camera whose frames the test hands in; it records which streams the channel asked for.</summary>
    internal sealed class TestCamera : ICameraServiceProvider
    {
        public readonly HashSet<ChannelStreamTypes> Started = new HashSet<ChannelStreamTypes>();
        public readonly ManualResetEventSlim StreamStarted = new ManualResetEventSlim(false);
        public readonly ManualResetEventSlim StreamStopped = new ManualResetEventSlim(false);

        public event NewRawFrameEventHandler NewRawFrame;
        public event NewRawEventHandler NewEvent;

        public void Emit(ChannelStreamTypes streamType, RawFrame frame)
        {
            var handler = NewRawFrame;
            if (handler != null)
                handler(this, new NewRawFrameEventArgs(streamType, frame));
        }

        public void StartStream(ChannelStreamTypes channelStreamType)
        {
            lock (Started)
                Started.Add(channelStreamType);
            StreamStarted.Set();
        }

        public void StopStream(ChannelStreamTypes channelStreamType)
        {
            lock (Started)
                Started.Remove(channelStreamType);
            StreamStopped.Set();
        }

        public bool IsStreamActive(ChannelStreamTypes streamType)
        {
            lock (Started)
                return Started.Contains(streamType);
        }

        public IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        public void SendSound(RawSoundFrame frame) { }
        public IPtzController GetPtzController() { return null; }
        public IDigitalOutputsController GetDigitalOutputsController() { return null; }
        public IDeviceArchiveController GetDeviceArchiveController() { return null; }
        public void Release() { }
    }

    /// <summary>The live channels of the test server: one channel of TestCamera (the controller's commands do nothing).</summary>
    internal sealed class TestChannels : IRtChannelsController
    {
        public TestChannels(Guid channelId)
        {
            Camera = new TestCamera();
            Channel = new RealTimeCameraChannel(true, true) { ChannelId = channelId, Name = "Gate", CameraService = Camera };
        }

        public TestCamera Camera { get; private set; }

        public RealTimeCameraChannel Channel { get; private set; }

        public bool IsRealTimeCameraChannelExist(Guid channelId) { return channelId == Channel.ChannelId; }
        public RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId) { return channelId == Channel.ChannelId ? Channel : null; }
        public IEnumerable<RealTimeCameraChannel> GetAllRealTimeCameraChannels() { return new[] { Channel }; }
#pragma warning disable 67
        public event Action<Guid> RtChannelAdded;
        public event Action<Guid> RtChannelRemoving;
        public event Action<Guid> RtChannelRemoved;
        public event Action<Guid> RtChannelStoped;
        public event Action<Guid> RtChannelStarted;
#pragma warning restore 67
        public void AddRtChannel(Guid channelId) { }
        public void StartRtChannel(Guid channelId) { }
        public void StopRtChannel(Guid channelId) { }
        public void RemoveRtChannel(Guid channelId) { }
        public void RemoveAllRtChannels() { }

        /// <summary>Feeds JPEG pictures to the channel's main video until stopped.</summary>
        public Timer FeedPictures(int periodMs)
        {
            return new Timer(_ => Camera.Emit(ChannelStreamTypes.MainVideo, Pictures.Mjpeg(DateTime.UtcNow)), null, 0, periodMs);
        }
    }

    internal static class Pictures
    {
        /// <summary>A small baseline JPEG picture (32×16, 4:2:0): quantization table, frame header, scan, end.</summary>
        public static byte[] JpegBytes()
        {
            var bytes = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0x00, 0x43, 0x00 };
            bytes.AddRange(Enumerable.Repeat((byte)1, 64));
            bytes.AddRange(new byte[] { 0xFF, 0xC0, 0x00, 0x11, 0x08, 0x00, 0x10, 0x00, 0x20, 0x03, 0x01, 0x22, 0x00, 0x02, 0x11, 0x00, 0x03, 0x11, 0x00 });
            bytes.AddRange(new byte[] { 0xFF, 0xDA, 0x00, 0x0C, 0x03, 0x01, 0x00, 0x02, 0x11, 0x03, 0x11, 0x00, 0x3F, 0x00 });
            bytes.AddRange(Enumerable.Range(0, 40).Select(i => (byte)(i * 5 + 1)));
            bytes.AddRange(new byte[] { 0xFF, 0xD9 });
            return bytes.ToArray();
        }

        public static RawMJPEGFrame Mjpeg(DateTime time)
        {
            return new RawMJPEGFrame { TimeStamp = time, UndecodedRefData = new ReferencedBytes(JpegBytes()) };
        }
    }

    /// <summary>The server's archive: the frames of one channel's main medium, recorded as one fragment.</summary>
    internal sealed class TestArchive : ArchiveReader, IArchiveBounds, IChannelsStructureReader
    {
        private readonly Guid _channelId;
        private readonly List<RawFrame> _frames;

        public TestArchive(Guid channelId, IEnumerable<RawFrame> frames)
        {
            _channelId = channelId;
            _frames = frames.OrderBy(f => f.TimeStamp).ToList();
        }

        public override IMediaReader<MediaQuery> CreateMediaReader(MediaQuery query)
        {
            return query.ChannelId == _channelId && query.MediaType == Gardalor.NewArchive.MediaTypes.Main ? new Reader(this) : null;
        }

        public override bool TryGetServerInfo(bool includeDatabase, ArchiveChannelType archiveChannelType, out ArchiveServerInfo info)
        {
            info = new ArchiveServerInfo { MinArchiveTime = _frames.First().TimeStamp, MaxArchiveTime = _frames.Last().TimeStamp };
            return true;
        }

        public override int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events) { events = new List<IArchiveEvent>(); return 0; }
        public override DateTime GetServerTime() { return DateTime.UtcNow; }
        public override IChannelsStructureReader GetChannelsStructureReader() { return this; }
        public double GetIntervalBps(Guid channelId, Gardalor.NewArchive.MediaTypes mediaType) { return channelId == _channelId ? 1000 : 0; }
        public override DateTime? GetServerLastDatabaseWriteTime() { return _frames.Last().TimeStamp; }
        public override long GetTotalArchiveSizeInMb() { return 1; }
        public override double GetArchiveWriteBytesPerSecond() { return 0; }
        public override double GetArchiveWriteVideoFramesPerSecond() { return 0; }
        public override double GetArchiveWriteSoundFramesPerSecond() { return 0; }
        public override bool GetIsErrorInFramesSaving() { return false; }
        public override bool GetIsErrorInDbSaving() { return false; }
        public override bool GetIsErrorInAllDrivesCorrupted() { return false; }
        public override ArchiveTypes GetArchiveWritingDriveTypes() { return ArchiveTypes.Main; }
        public bool IsDevToolsEnabled() { return false; }
        public DateTime GetLastFrameTimeUtc() { return _frames.Last().TimeStamp; }

        private sealed class Reader : IMediaReader<MediaQuery>
        {
            private readonly TestArchive _archive;
            private int _position;

            public Reader(TestArchive archive)
            {
                _archive = archive;
            }

            public IEnumerable<RecordFragment> FindFragmentsRude(DateTime timeUtc)
            {
                return FindFragments(DateTime.MinValue, DateTime.MaxValue, 1);
            }

            public IEnumerable<RecordFragment> FindFragments(DateTime fromUtc, DateTime toUtc, int maxCount)
            {
                var first = _archive._frames.First().TimeStamp;
                var last = _archive._frames.Last().TimeStamp;
                return first <= toUtc && last >= fromUtc && maxCount > 0 ? new[] { new RecordFragment(first, last) } : new RecordFragment[0];
            }

            public bool Seek(DateTime timeUtc, SearchTypes searchType)
            {
                _position = _archive._frames.FindIndex(f => f.TimeStamp >= timeUtc);
                return _position >= 0;
            }

            public FrameRef ReadFrame(bool forward)
            {
                if (_position < 0 || _position >= _archive._frames.Count)
                    return null;
                var frame = (RawMJPEGFrame)_archive._frames[forward ? _position++ : _position--];
                return new FrameRef(RawFrameWrapper.CreateFromRawFrame(new RawMJPEGFrame
                {
                    TimeStamp = frame.TimeStamp,
                    UndecodedRefData = frame.UndecodedRefData.CreateReferencedBytesCopy()
                }), _archive._channelId);
            }

            public void Dispose()
            {
            }
        }
    }

    internal sealed class TestSingleServerConfig : ISingleServerConfigReader
    {
        private readonly TestServer _server;

        public TestSingleServerConfig(TestServer server)
        {
            _server = server;
        }

        public SingleServerConfig TryGetSingleServerConfig() { return _server.Config == null ? null : new SingleServerConfig(_server.Config); }
        public Guid TryGetServerId() { return ServerContext.GetServerId(); }
        public ServerSettings TryGetServerSettings() { return ServerContext.ServerSettings; }
        public int GetServerPort() { return _server.Port; }
    }

    internal sealed class TestServerState : IStatusProbe, IServerReserving, IChannelAnalyserProvider, IChannelPluginCommandTarget
    {
        public bool IsAvailable { get { return true; } }
        public bool IsReservedModeActived { get { return false; } }
        public object LastCommand;

        public IChannelPluginCommandTarget GetChannelAnalyzer(Guid channelId) { return this; }

        public object ExecuteCommand(Guid clientId, Guid pluginId, object command)
        {
            LastCommand = command;
            return "done: " + command;
        }
    }
}
