using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;
using Gardalor.ClientServer.Rtsp.Requests;
using Gardalor.ClientServer.Rtsp.Responses;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    public class RtspTests
    {
        private const string Url = "rtsp://127.0.0.1:554/live/main";

        [Theory]
        [InlineData("OPTIONS " + Url + " RTSP/1.0\r\nCSeq: 1\r\n\r\n", "Options")]
        [InlineData("DESCRIBE " + Url + " RTSP/1.0\r\nCSeq: 2\r\n\r\n", "Describe")]
        [InlineData("SETUP " + Url + "/trackID=1 RTSP/1.0\r\nCSeq: 3\r\n\r\n", "Setup")]
        [InlineData("PLAY " + Url + " RTSP/1.0\r\nCSeq: 4\r\nSession: 5\r\n\r\n", "Play")]
        [InlineData("TEARDOWN " + Url + " RTSP/1.0\r\nCSeq: 5\r\n\r\n", "Teardown")]
        [InlineData("GET_PARAMETER " + Url + " RTSP/1.0\r\nCSeq: 6\r\n\r\n", "GetParameter")]
        [InlineData("GET /live/main HTTP/1.0\r\nx-sessioncookie: abc\r\nAccept: application/x-rtsp-tunnelled\r\n\r\n", "HttpGet")]
        [InlineData("PAUSE " + Url + " RTSP/1.0\r\nCSeq: 7\r\n\r\n", "Unknown")]
        public void CommandTypeIsReadFromTheRequestLine(string request, string expected)
        {
            Assert.Equal(expected, RtspRequest.GetCommandType(request).ToString());
        }

        [Fact]
        public void SessionAnswersOptionsDescribeSetupAndTeardown()
        {
            var session = new FakeSession();
            var handler = new RtspRequestHandler(new BytesMemoryManager(1 << 20, 65536), session);
            var auth = "Authorization: Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("admin:secret")) + "\r\n";

            var options = handler.HandleRequest("OPTIONS " + Url + " RTSP/1.0\r\nCSeq: 1\r\n\r\n");
            Assert.StartsWith("RTSP/1.0 200 OK\r\nCSeq: 1\r\n", options.Response.Serialize());

            var describe = handler.HandleRequest("DESCRIBE " + Url + " RTSP/1.0\r\nCSeq: 2\r\n" + auth + "\r\n").Response.Serialize();
            Assert.Contains("Content-Type: application/sdp", describe);
            Assert.Contains("a=control:trackID=1", describe);
            Assert.Equal("admin", session.LastAuth.UserName);
            Assert.Equal("secret", session.LastAuth.Password);

            var setup = handler.HandleRequest("SETUP " + Url + "/trackID=1 RTSP/1.0\r\nCSeq: 3\r\nTransport: RTP/AVP/TCP;unicast;interleaved=2-3\r\n\r\n");
            Assert.Contains("Transport: RTP/AVP/TCP;unicast;interleaved=2-3", setup.Response.Serialize());
            Assert.Equal(Gardalor.ClientServer.Rtsp.Responses.Action.None, setup.Action);

            var teardown = handler.HandleRequest("TEARDOWN " + Url + " RTSP/1.0\r\nCSeq: 4\r\n\r\n");
            Assert.Equal(Gardalor.ClientServer.Rtsp.Responses.Action.TerminateSession, teardown.Action);
        }

        [Fact]
        public void BrokenSequenceUnknownSourceAndRefusedLoginAreErrors()
        {
            var session = new FakeSession();
            var handler = new RtspRequestHandler(new BytesMemoryManager(1 << 20, 65536), session);
            handler.HandleRequest("OPTIONS " + Url + " RTSP/1.0\r\nCSeq: 1\r\n\r\n");

            // CSeq must grow by one.
            Assert.Throws<RtspException>(() => handler.HandleRequest("OPTIONS " + Url + " RTSP/1.0\r\nCSeq: 5\r\n\r\n"));

            var fresh = new RtspRequestHandler(new BytesMemoryManager(1 << 20, 65536), session);
            session.Source = null;
            Assert.Throws<RtspException>(() => fresh.HandleRequest("DESCRIBE " + Url + " RTSP/1.0\r\nCSeq: 1\r\n\r\n"));

            var refused = new RtspRequestHandler(new BytesMemoryManager(1 << 20, 65536), new FakeSession { RefuseLogin = true });
            refused.HandleRequest("OPTIONS " + Url + " RTSP/1.0\r\nCSeq: 1\r\n\r\n");
            var decision = refused.HandleRequest("DESCRIBE " + Url + " RTSP/1.0\r\nCSeq: 2\r\n\r\n");
            Assert.Equal(HandlingResult.ClientUnauthorized, decision.HandlingResult);
            Assert.StartsWith("RTSP/1.0 401 Unauthorized", decision.Response.Serialize());
        }

        [Fact]
        public void NalUnitOfOnePacketsSizeEndsTheFrameWithTheMarker()
        {
            ushort sequence = 0;
            var nal = new byte[1440];
            nal[0] = 0x65;
            using (var packets = PayloadFragmenter.FragmentIntoPackets(new BytesMemoryManager(1 << 20, 65536), new ReferencedBytes(nal), ref sequence, 0))
            {
                var packet = Assert.Single(packets);
                Assert.True(packet.Marker);
                Assert.Equal(nal.Length, packet.Payload.Length);
            }
        }

        [Theory]
        [InlineData(FrameEncodingFormats.G711A, 2)]
        [InlineData(FrameEncodingFormats.PCM, 4)]
        public void SoundIsConvertedToAFrameOfTheRequestedFormatWithItsTime(FrameEncodingFormats format, int length)
        {
            var muLaw = new Gardalor.Frames.Sound.RawG711UFrame(new ReferencedBytes(new byte[] { 0xFF, 0x7F })) { TimeStamp = new DateTime(2026, 1, 2) };
            using (var transcoder = new SoundTranscoder(format, new FrameDecodingService()))
            using (var converted = transcoder.CreateConvertedFrame(new Gardalor.RealTimeFrameProviding.FrameRef(Gardalor.RealTimeFrameProviding.RawFrameWrapper.CreateFromRawFrame(muLaw), Guid.NewGuid())))
            {
                Assert.Equal(format, converted.FrameWrapper.EncodingFormat);
                Assert.Equal(length, converted.FrameWrapper.UndecodedRefData.Length);
                Assert.Equal(new DateTime(2026, 1, 2), converted.FrameWrapper.TimeStamp);
            }
        }

        [Fact]
        public void TunnelPostChannelHasDataWhenItsConnectionHasBytes()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new TcpClient())
            {
                client.Connect((IPEndPoint)listener.LocalEndpoint);
                using (var accepted = listener.AcceptTcpClient())
                using (var requests = new QueuedTextMessager("cookie", 100))
                using (var channel = new ReceiverMessageChannel(new TcpNetClient(accepted), new BytesMemoryManager(1 << 20, 65536), requests, "cookie"))
                {
                    requests.SendMessage("OPTIONS");
                    Assert.False(channel.IsOpen);
                    client.GetStream().Write(new byte[] { 65 }, 0, 1);
                    SpinWait.SpinUntil(() => accepted.Available > 0, 5000);
                    Assert.True(channel.IsOpen);
                }
            }
            listener.Stop();
        }

        private sealed class FakeSession : IRequestSession
        {
            public FakeSession()
            {
                Source = new RtspStreamState();
                Source.Tracks.Add(new AudioTrackDescriptor("trackID=1"));
            }

            public RtspStreamState Source { get; set; }

            public AuthInfo LastAuth { get; private set; }

            public bool RefuseLogin { get; set; }

            public MediaSource OpenStream(string name, IBytesMemoryManager memoryManager, AuthInfo authInfo)
            {
                LastAuth = authInfo;
                if (RefuseLogin)
                    throw new RtspAuthorizationException("Incorrect login or password.");
                return Source;
            }

            public IByteStreamReader WriteBatch(MediaSource source, ReadOnlyCollection<RtpTrackInfo> tracks, IBytesMemoryManager memoryManager)
            {
                throw new NotSupportedException();
            }

            public DateTime? GetLastLogin(string login, AuthInfo authInfo)
            {
                return null;
            }

            public void Dispose()
            {
            }
        }
    }
}
