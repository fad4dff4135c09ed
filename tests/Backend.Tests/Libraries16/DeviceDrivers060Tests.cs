using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Basic.Data;
using Basic.Device.Alarm.Detection;
using Basic.Device.Storage.Archive;
using Basic.Device.Storage.SD;
using Basic.Exceptions;
using Basic.Parsing.ContentLevel.HEVC;
using Gardalor;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Libraries16
{
    // 017's global ArchiveFragment is visible to the tests too.
    using ArchiveFragment = Gardalor.IpDevices.Storage.Archive.ArchiveFragment;

    /// <summary>A driver's camera service as a driver built on 060 makes it: its streams are added by the test.</summary>
    internal class TestCameraService : CameraServiceProvider
    {
        public void Add(ChannelStreamTypes type, SubStream stream) { AddSubStream(type, stream); }

        public override IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state) { throw new NotSupportedException(); }

        public override DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public override void SendSound(RawSoundFrame frame) { }
    }

    /// <summary>A driver's live stream over a loopback camera: one request byte, then [length][JPEG] frames until the camera closes.</summary>
    internal class LoopbackCameraStream : SubStream
    {
        private readonly int _port;
        private TcpClient _client;

        public LoopbackCameraStream(int port) : base(new RealTimeFrameGrabber()) { _port = port; }

        protected override bool IsEndOfStream { get { return false; } }

        protected override bool IsDeviceConnected()
        {
            try { using (var probe = new TcpClient()) probe.Connect(IPAddress.Loopback, _port); return true; }
            catch (SocketException) { return false; }
        }

        protected override void Connect()
        {
            _client = new TcpClient();
            _client.Connect(IPAddress.Loopback, _port);
            _client.GetStream().WriteByte(1);
        }

        protected override void StartStreaming()
        {
            var reader = new BinaryReader(_client.GetStream());
            while (true)
            {
                int length;
                try { length = reader.ReadInt32(); }
                catch (EndOfStreamException) { return; }
                OnFrame(new RawMJPEGFrame(new ReferencedBytes(reader.ReadBytes(length))));
            }
        }

        protected override void WaitMs(int milliseconds) { }

        protected override void SendFinAck() { }

        protected override void Close() { if (_client != null) _client.Close(); }

        protected override void Disconnect() { _client = null; }
    }

    /// <summary>An in-process device stream that streams until it is dropped or closed, and makes the device's controllers.</summary>
    internal class ControlStream : SubStream, IDigitalOutputsControllerFactory
    {
        private readonly ManualResetEvent _drop = new ManualResetEvent(false);
        public readonly List<FakeRelays> Relays = new List<FakeRelays>();

        public ControlStream(IFrameGrabber grabber) : base(grabber) { }

        public void DropConnection() { _drop.Set(); }

        public IDigitalOutputsController CreateDigitalOutputsController()
        {
            var relays = new FakeRelays();
            Relays.Add(relays);
            return relays;
        }

        protected override bool IsEndOfStream { get { return false; } }
        protected override bool IsDeviceConnected() { return true; }
        protected override void Connect() { }
        private volatile bool _streaming;
        protected override void StartStreaming() { _streaming = true; _drop.WaitOne(); _drop.Reset(); _streaming = false; }
        protected override void WaitMs(int milliseconds) { }
        protected override void SendFinAck() { }
        protected override void Close() { if (_streaming) _drop.Set(); }
        protected override void Disconnect() { }
    }

    internal class FakeRelays : IDigitalOutputsController
    {
        public readonly Dictionary<int, int> Outputs = new Dictionary<int, int>();
        public bool IsCleanedUp;

        public void Reinitialization() { }
        public void CleanUp() { IsCleanedUp = true; }
        public DigitalOutputsCapabilities GetCapabilities() { return default(DigitalOutputsCapabilities); }
        public void SetOutput(int portId, int value) { Outputs[portId] = value; }
        public void SetOutput(int portId, DigitalImpulse[] pulses) { Outputs[portId] = pulses.Length; }
        public List<DigitalPort> GetOutputsStates() { return Outputs.Select(o => new DigitalPort(o.Key, o.Value)).ToList(); }
    }

    /// <summary>A device archive stream: lists its fragments, and its playback ends with the end of the archive.</summary>
    internal class ArchiveStream : SubStream, IArchiveFragmentSource
    {
        public readonly List<ArchiveFragment> Fragments = new List<ArchiveFragment>();
        public int FinAcks;
        public int Plays;

        public ArchiveStream() : base(new ArchiveFrameGrabber()) { }

        public List<ArchiveFragment> GetArchiveFragments(DateTime startTimeUtc, DateTime endTimeUtc)
        {
            return Fragments.Where(f => f.EndTime >= startTimeUtc && f.StartTime <= endTimeUtc).ToList();
        }

        protected override bool IsEndOfStream { get { return false; } }
        protected override bool IsDeviceConnected() { return true; }
        protected override void Connect() { }
        protected override void StartStreaming()
        {
            Plays++;
            new ArchivePlayTimeHelper<ArchiveFragment>(new ArchiveSubStreamParameters(DateTime.UtcNow, DvrSearchMode.Greater, true, 1), GetArchiveFragments).GetActualStartTime();
        }
        protected override void WaitMs(int milliseconds) { }
        protected override void SendFinAck() { FinAcks++; }
        protected override void Close() { }
        protected override void Disconnect() { }
    }

    public class DeviceDrivers060Tests
    {
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void Live_stream_waits_for_the_camera_and_reconnects_after_each_drop()
        {
            var port = FreePort();
            var service = new TestCameraService();
            var stream = new LoopbackCameraStream(port);
            service.Add(ChannelStreamTypes.MainVideo, stream);
            var frames = new BlockingCollection<NewRawFrameEventArgs>();
            service.NewRawFrame += (s, e) => frames.Add(e);
            int connects = 0;
            stream.StreamConnected += (s, e) => Interlocked.Increment(ref connects);

            service.StartStream(ChannelStreamTypes.MainVideo);
            Assert.True(service.IsStreamActive(ChannelStreamTypes.MainVideo));
            Thread.Sleep(300);   // the camera is not up yet: the grabber waits and tries again

            var camera = new TcpListener(IPAddress.Loopback, port);
            camera.Start();
            var served = 0;
            var cameraThread = new Thread(() =>
            {
                try
                {
                    while (served < 2)
                        using (var client = camera.AcceptTcpClient())
                        {
                            var net = client.GetStream();
                            if (net.ReadByte() != 1)
                                continue;   // the grabber's reachability probe
                            var payload = Encoding.ASCII.GetBytes("jpeg-" + ++served);
                            net.Write(BitConverter.GetBytes(payload.Length), 0, 4);
                            net.Write(payload, 0, payload.Length);
                        }
                }
                catch (SocketException) { }
            }) { IsBackground = true };
            cameraThread.Start();

            NewRawFrameEventArgs first, second;
            Assert.True(frames.TryTake(out first, 15000));
            Assert.True(frames.TryTake(out second, 15000));
            service.Release();
            camera.Stop();

            Assert.Equal(ChannelStreamTypes.MainVideo, first.StreamType);
            var data = first.Frame.UndecodedRefData;
            Assert.Equal("jpeg-1", Encoding.ASCII.GetString(data.Buffer, data.Offset, data.Length));
            data = second.Frame.UndecodedRefData;
            Assert.Equal("jpeg-2", Encoding.ASCII.GetString(data.Buffer, data.Offset, data.Length));
            Assert.True(connects >= 2);
            Assert.False(service.IsStreamActive(ChannelStreamTypes.MainVideo));
        }

        [Fact]
        public void Relays_go_to_the_controller_of_the_connected_stream_and_follow_its_reconnection()
        {
            var service = new TestCameraService();
            var stream = new ControlStream(new RealTimeFrameGrabber());
            service.Add(ChannelStreamTypes.MainVideo, stream);

            Assert.Null(service.GetPtzController());   // no stream of this device makes a PTZ controller
            var relays = service.GetDigitalOutputsController();   // starts the stream and waits for its connection
            Assert.True(service.IsStreamActive(ChannelStreamTypes.MainVideo));
            relays.SetOutput(2, 1);
            Assert.Equal(1, stream.Relays[0].Outputs[2]);

            stream.DropConnection();   // the stream reconnects: the old controller is cleaned up, a new one made
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (stream.Relays.Count < 2 && DateTime.UtcNow < deadline)
                Thread.Sleep(20);
            Assert.True(stream.Relays[0].IsCleanedUp);
            relays.SetOutput(3, 0);
            Assert.Equal(new[] { 3 }, relays.GetOutputsStates().Select(p => p.Index));
            service.Release();
        }

        [Fact]
        public void Device_archive_lists_fragments_and_its_playback_stops_at_the_end_of_the_archive()
        {
            var service = new TestCameraService();
            var archive = new ArchiveStream();
            var t0 = DateTime.UtcNow.AddHours(-2);
            archive.Fragments.Add(new ArchiveFragment(t0, t0.AddMinutes(10)));
            archive.Fragments.Add(new ArchiveFragment(t0.AddMinutes(30), t0.AddMinutes(40)));
            service.Add(ChannelStreamTypes.ArchiveVideo, archive);

            var result = new BlockingCollection<List<ArchiveFragment>>();
            var controller = service.GetDeviceArchiveController();
            controller.GetFragmentsAsync(t0.AddMinutes(5), t0.AddMinutes(35), (s, e, fragments) => result.Add(fragments));
            List<ArchiveFragment> found;
            Assert.True(result.TryTake(out found, 10000));
            Assert.Equal(2, found.Count);
            // Requests run in turn; one cancelled before its turn still gets an answer, an empty list.
            var turn = new ManualResetEvent(false);
            controller.GetFragmentsAsync(t0, t0.AddMinutes(35), (s, e, fragments) => { turn.WaitOne(); result.Add(fragments); });
            controller.GetFragmentsAsync(t0, t0.AddMinutes(35), (s, e, fragments) => result.Add(fragments)).Cancel();
            turn.Set();
            Assert.True(result.TryTake(out found, 10000));
            Assert.Equal(2, found.Count);
            Assert.True(result.TryTake(out found, 10000));
            Assert.Empty(found);

            controller.SetPlayParameters(t0, DvrSearchMode.Greater, true, 1);
            Assert.Equal(t0, ((ArchiveController)controller).GetPlayParameters().StartTime);

            service.StartStream(ChannelStreamTypes.ArchiveVideo);   // no fragment after now: the end of the archive
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (archive.FinAcks == 0 && DateTime.UtcNow < deadline)
                Thread.Sleep(20);
            Thread.Sleep(100);
            Assert.Equal(1, archive.FinAcks);
            Assert.Equal(1, archive.Plays);
            service.Release();
        }

        [Fact]
        public void Play_time_is_taken_inside_near_or_before_the_fragments()
        {
            var t0 = new DateTime(2024, 1, 1, 10, 0, 0, DateTimeKind.Utc);
            var fragments = new List<ArchiveFragment>
            {
                new ArchiveFragment(t0, t0.AddMinutes(10)),
                new ArchiveFragment(t0.AddMinutes(30), t0.AddMinutes(40)),
            };
            Func<DateTime, DvrSearchMode, bool?, DateTime> start = (time, mode, forward) =>
                new ArchivePlayTimeHelper<ArchiveFragment>(new ArchiveSubStreamParameters(time, mode, forward, 1), (a, b) => fragments).GetActualStartTime();

            Assert.Equal(t0.AddMinutes(5), start(t0.AddMinutes(5), DvrSearchMode.Nearest, true));          // inside
            Assert.Equal(t0.AddMinutes(9), start(t0.AddMinutes(12), DvrSearchMode.Nearest, true));         // nearer the end of the first: a minute before it
            Assert.Equal(t0.AddMinutes(30), start(t0.AddMinutes(25), DvrSearchMode.Nearest, true));        // nearer the next
            Assert.Equal(t0, start(t0.AddMinutes(-5), DvrSearchMode.Nearest, true));                      // before all
            Assert.Equal(t0.AddMinutes(39), start(t0.AddHours(2), DvrSearchMode.Nearest, true));           // after all
            Assert.Equal(t0.AddMinutes(40), start(t0.AddHours(2), DvrSearchMode.Nearest, false));          // backward from after all
            Assert.Equal(t0.AddMinutes(-1), start(t0.AddMinutes(-5), DvrSearchMode.Nearest, false));       // backward from before all
            fragments[1] = new ArchiveFragment(t0.AddMinutes(30), t0.AddSeconds(1830));
            Assert.Equal(t0.AddSeconds(1830), start(t0.AddMinutes(28), DvrSearchMode.Nearest, false));      // backward, nearer a next one under a minute: its end

            fragments.Clear();
            Assert.Throws<EndOfArchiveException>(() => start(t0, DvrSearchMode.Greater, true));
        }

        private class SdCardDownloader : FilesDownloader
        {
            private readonly int _port;
            public readonly List<RemoteFileInfo> Files = new List<RemoteFileInfo>();

            public SdCardDownloader(int port) { _port = port; }

            protected override int CalculateMaxMemoryManagerSize() { return 1024 * 1024; }

            protected override HttpRequest CreateWebRequest(RemoteFileInfo fileInfo)
            {
                return new WebHttpRequest(WebRequest.Create("http://localhost:" + _port + "/" + fileInfo.Path));
            }

            protected override List<RemoteFileInfo> GetFilesToDownload(DateTime startTime)
            {
                return Files.Where(f => f.StartTime >= startTime).ToList();
            }

            private class WebHttpRequest : HttpRequest
            {
                private readonly WebRequest _request;
                public WebHttpRequest(WebRequest request) { _request = request; }
                public Stream GetResponseStream() { return _request.GetResponse().GetResponseStream(); }
            }
        }

        private static LoopbackHttp SdCard(Dictionary<string, string> files)
        {
            return new LoopbackHttp(c =>
            {
                var bytes = Encoding.ASCII.GetBytes(files[c.Request.Url.AbsolutePath.TrimStart('/')]);
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            });
        }

        [Fact]
        public void Sd_card_files_are_downloaded_in_turn_skipping_empty_ones()
        {
            var t0 = new DateTime(2024, 1, 1, 10, 0, 0, DateTimeKind.Utc);
            using (var card = SdCard(new Dictionary<string, string> { { "a.mp4", "first file" }, { "b.mp4", "" }, { "c.mp4", "third" } }))
            {
                var downloader = new SdCardDownloader(card.Port);
                downloader.Files.Add(new RemoteFileInfo(t0, t0.AddMinutes(1), "a.mp4", 10));
                downloader.Files.Add(new RemoteFileInfo(t0.AddMinutes(1), t0.AddMinutes(2), "b.mp4"));
                downloader.Files.Add(new RemoteFileInfo(t0.AddMinutes(2), t0.AddMinutes(3), "c.mp4"));
                downloader.Start(t0);

                var got = new List<string>();
                DownloadedFile file;
                while (downloader.TryGetNext(10000, out file) == DownloadStatus.Success)
                    using (file)
                        got.Add(file.Info.Path + ":" + Encoding.ASCII.GetString(file.Bytes.Buffer, file.Bytes.Offset, file.Bytes.Length));
                downloader.Stop();

                Assert.Equal(new[] { "a.mp4:first file", "c.mp4:third" }, got);
            }
        }

        [Fact]
        public void A_file_shorter_than_expected_stops_the_download_with_an_error()
        {
            var t0 = new DateTime(2024, 1, 1, 10, 0, 0, DateTimeKind.Utc);
            using (var card = SdCard(new Dictionary<string, string> { { "a.mp4", "short" } }))
            {
                var downloader = new SdCardDownloader(card.Port);
                downloader.Files.Add(new RemoteFileInfo(t0, t0.AddMinutes(1), "a.mp4", 1000));
                downloader.Start(t0);
                DownloadedFile file;
                Assert.Throws<FileDownloaderException>(() => downloader.TryGetNext(10000, out file));
                downloader.Stop();
            }
        }

        [Fact]
        public void Onvif_motion_metadata_sets_and_clears_the_detection()
        {
            var detections = new BlockingCollection<string>();
            var helper = new OnvifDetectionHelper(null,
                rects => detections.Add(string.Join(";", rects.Select(r => r.X + "," + r.Y + "," + r.Width + "," + r.Height))),
                () => detections.Add("none"));
            helper.Initialize();
            Func<string, ByteDataChunk> meta = value => new ByteDataChunk(Encoding.UTF8.GetBytes(
                "<tt:MetadataStream><tt:Event><wsnt:Topic>tns1:RuleEngine/CellMotionDetector/Motion</wsnt:Topic>" +
                "<tt:Data><tt:SimpleItem Name=\"IsMotion\" Value=\"" + value + "\"/></tt:Data></tt:Event></tt:MetadataStream>"));

            var heartbeat = new ByteDataChunk(Encoding.UTF8.GetBytes("<tt:Heartbeat/>"));
            helper.ProcessDetectionData(meta("true"));
            helper.ProcessDetectionData(heartbeat);   // no motion data: the area keeps its state, reported once
            helper.ProcessDetectionData(heartbeat);   // unchanged again within a second: not reported
            helper.ProcessDetectionData(meta("false"));
            Assert.Equal(new[] { "0,0,1,1", "0,0,1,1", "none" }, detections.ToArray());
            helper.FreeResources();
        }

#pragma warning disable 618
        [Fact]
        public void Digest_challenge_of_a_loopback_camera_is_read()
        {
            using (var camera = new LoopbackHttp(c =>
            {
                c.Response.StatusCode = 401;
                c.Response.AddHeader("WWW-Authenticate", "Digest realm=\"IP Camera(21123)\", qop=\"auth,auth-int\", nonce=\"4e6f6e6365\", opaque=\"0a1b2c\", stale=FALSE");
            }))
            {
                var request = WebRequest.Create("http://localhost:" + camera.Port + "/cgi-bin/ptz.cgi");
                var error = Assert.Throws<WebException>(() => request.GetResponse());
                var challenge = new DigestChallenge(error.Response.Headers["WWW-Authenticate"], "admin", "secret");

                Assert.Equal("IP Camera(21123)", challenge.Realm);
                Assert.Equal("4e6f6e6365", challenge.Nonce);
                Assert.Equal("auth", challenge.Qop);
                Assert.Equal("0a1b2c", challenge.Opaque);
                Assert.Equal("admin", challenge.UserName);
                Assert.Matches("^[0-9a-f]{6,24}$", challenge.ClientNonce);
                Assert.NotEqual(challenge.ClientNonce, new DigestChallenge(error.Response.Headers["WWW-Authenticate"], "admin", "secret").ClientNonce);
            }
        }

        [Fact]
        public void Digest_challenge_without_qop_or_with_bare_values()
        {
            var plain = new DigestChallenge("Digest realm=\"cam\", nonce=\"n1\"", "u", "p");
            Assert.Equal("cam", plain.Realm);
            Assert.Null(plain.Qop);
            Assert.Equal(string.Empty, plain.Opaque);

            var bare = new DigestChallenge("Digest qop=auth, realm=\"cam\", nonce=\"n2\", opaque=\"\"", "u", "p");
            Assert.Equal("auth", bare.Qop);
            Assert.Equal("n2", bare.Nonce);
            Assert.Equal(string.Empty, bare.Opaque);
        }
#pragma warning restore 618

        [Fact]
        public void Hevc_unit_types_are_classed()
        {
            Assert.True(HevcNaluType.NAL_IDR_W_RADL.IsIdr());
            Assert.True(HevcNaluType.NAL_IDR_N_LP.IsIdr());
            Assert.False(HevcNaluType.NAL_CRA.IsIdr());
            Assert.True(HevcNaluType.NAL_BLA_N_LP.IsBla());
            Assert.True(HevcNaluType.NAL_CRA.IsVclIrapOrReserved());
            Assert.False(HevcNaluType.NAL_VPS.IsVclIrapOrReserved());
            Assert.False(HevcNaluType.NAL_SPS.IsVclIrapOrReserved());
            Assert.True(HevcNaluType.NAL_TRAIL_R.IsCodedSlice());
            Assert.True(HevcNaluType.NAL_CRA.IsCodedSlice());
            Assert.False(HevcNaluType.NAL_RSV_VCL_N10.IsCodedSlice());
            Assert.False(HevcNaluType.NAL_RSV_IRAP_VCL22.IsCodedSlice());
            Assert.True(HevcNaluType.NAL_PPS.IsParameterSetOrSeiOrKnownNonVcl());
            Assert.True(HevcNaluType.NAL_SEI_SUFFIX.IsParameterSetOrSeiOrKnownNonVcl());
            Assert.True(HevcNaluType.NAL_UNSPEC50.IsParameterSetOrSeiOrKnownNonVcl());
            Assert.False(HevcNaluType.NAL_EOS.IsParameterSetOrSeiOrKnownNonVcl());
            Assert.False(HevcNaluType.NAL_RSV_NVCL45.IsReservedOrUnspecifiedNonVcl());
        }
    }
}
