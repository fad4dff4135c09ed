using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Gardalor;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    /// <summary>The RTSP server on a loopback socket, serving a live channel whose pictures the test feeds through the runtime.</summary>
    [Collection("ServerContext009")]
    public class RtspServerTests
    {
        private static readonly Guid ChannelId = Guid.NewGuid();

        [Fact]
        public void RtspClientReceivesTheLiveChannelsPicturesAsInterleavedRtp()
        {
            var channels = new TestChannels(ChannelId);
            using (var server = new TestServer())
            {
                var channel = new SecChannel { Id = ChannelId, Name = "Gate" };
                server.Config.ChannelsConfig.SecChannels.Add(channel);
                var authorizator = (Authorizator)server.Services[typeof(IAuthorizator)];
                ServerContext.RtChannels = channels;
                int port = FreePort();
                using (channels.FeedPictures(20))
                using (new RtspService(new ArchiveFramesReceiverFactory(), new FrameDecodingService(), authorizator, authorizator, true, port, 5000))
                using (var client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 })
                {
                    var stream = client.GetStream();
                    string url = "rtsp://127.0.0.1:" + port + "/?channelid=" + ChannelId;
                    string login = "Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("operator:op")) + "\r\n";

                    string describe = Exchange(stream, "DESCRIBE " + url + " RTSP/1.0\r\nCSeq: 1\r\n" + login + "\r\n");
                    Assert.StartsWith("RTSP/1.0 200 OK", describe);
                    Assert.Contains("m=video 0 RTP/AVP 26", describe);
                    Assert.Contains("a=control:trackID=0", describe);

                    // As a standard client does: SETUP on the Content-Base with the track's control, PLAY on the Content-Base.
                    string contentBase = Regex.Match(describe, @"Content-Base: *(\S+)").Groups[1].Value;
                    string setup = Exchange(stream, "SETUP " + contentBase + "trackID=0 RTSP/1.0\r\nCSeq: 2\r\n" + login +
                                                    "Transport: RTP/AVP/TCP;unicast;interleaved=4-5\r\n\r\n");
                    string session = Regex.Match(setup, @"Session: *(\d+)").Groups[1].Value;
                    Assert.NotEmpty(session);

                    string play = Exchange(stream, "PLAY " + contentBase + " RTSP/1.0\r\nCSeq: 3\r\n" + login + "Session: " + session + "\r\n\r\n");
                    Assert.StartsWith("RTSP/1.0 200 OK", play);

                    // Interleaved packets on channel 4: RTP version 2, JPEG (26), the picture's size in blocks of 8 (32×16, 4:2:0).
                    var header = ReadExactly(stream, 4);
                    Assert.Equal((byte)'$', header[0]);
                    Assert.Equal(4, header[1]);
                    var packet = ReadExactly(stream, (header[2] << 8) | header[3]);
                    Assert.Equal(0x80, packet[0] & 0xC0);
                    Assert.Equal(26, packet[1] & 0x7F);
                    Assert.Equal(1, packet[12 + 4]);
                    Assert.Equal(4, packet[12 + 6]);
                    Assert.Equal(2, packet[12 + 7]);
                }
                Assert.True(channels.Camera.StreamStopped.Wait(15000));
            }
        }

        [Fact]
        public void RtspClientWithAWrongLoginIsUnauthorized()
        {
            using (var server = new TestServer())
            {
                server.Config.ChannelsConfig.SecChannels.Add(new SecChannel { Id = ChannelId, Name = "Gate" });
                var authorizator = (Authorizator)server.Services[typeof(IAuthorizator)];
                int port = FreePort();
                using (new RtspService(new ArchiveFramesReceiverFactory(), new FrameDecodingService(), authorizator, authorizator, true, port, 5000))
                using (var client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 })
                {
                    string login = "Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("operator:wrong")) + "\r\n";
                    string answer = Exchange(client.GetStream(), "DESCRIBE rtsp://127.0.0.1:" + port + "/?channelid=" + ChannelId + " RTSP/1.0\r\nCSeq: 1\r\n" + login + "\r\n");
                    Assert.StartsWith("RTSP/1.0 401", answer);
                }
            }
        }

        private static string Exchange(NetworkStream stream, string request)
        {
            var bytes = Encoding.UTF8.GetBytes(request);
            stream.Write(bytes, 0, bytes.Length);
            var answer = new StringBuilder();
            while (!answer.ToString().Contains("\r\n\r\n"))
                answer.Append((char)ReadExactly(stream, 1)[0]);
            var length = Regex.Match(answer.ToString(), @"Content-Length: *(\d+)");
            if (length.Success)
                answer.Append(Encoding.UTF8.GetString(ReadExactly(stream, int.Parse(length.Groups[1].Value))));
            return answer.ToString();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
