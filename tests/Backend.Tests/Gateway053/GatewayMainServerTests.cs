using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Backend.Tests.MainServer041;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.Gateway053
{
    /// <summary>
    /// The gateway beside a running main server (LicensedServer): it asks the server for its channel's live video
    /// (ProxyServerStreamedRequest, served by 027's ProxyServerLiveStreamedRequestProcessor) and hands the frames on.
    /// </summary>
    public class GatewayMainServerTests
    {
        [Fact]
        public void The_video_route_gives_the_frames_of_the_main_server_s_channel()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                using (var gateway = new RunningGateway(folder.Config, folder.ServerId))
                using (var response = gateway.Get("/video?channelid=" + channel.Id + "&login=" + ServerFolder.UserName + "&password=" + ServerFolder.Password, 30000))
                {
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                    Assert.True(ReadJpeg(response.GetResponseStream(), TimeSpan.FromSeconds(30)) != null, "No frame came: " + gateway.ReadLog());
                }
            }
        }

        private static string Query(SecChannel channel) => "channelid=" + channel.Id + "&login=" + ServerFolder.UserName + "&password=" + ServerFolder.Password;

        [Fact]
        public void An_h264_channel_s_mobile_jpeg_shows_its_picture()
        {
            using (var folder = new ServerFolder())
            {
                var file = Path.Combine(folder.Path, "halves.h264");
                File.WriteAllBytes(file, GatewayEncoderTests.HalvesH264);
                var channel = folder.AddChannel(file);
                channel.MainStreamSettings.StreamFormat = VideoStreamFormats.H264;
                using (var server = new LicensedServer(folder))
                using (var gateway = new RunningGateway(folder.Config, folder.ServerId))
                using (var response = gateway.Get("/mobile?" + Query(channel), 30000))
                {
                    var jpeg = ReadJpeg(response.GetResponseStream(), TimeSpan.FromSeconds(30));
                    Assert.True(jpeg != null, "No picture came: " + gateway.ReadLog());
                    using (var picture = new Bitmap(new MemoryStream(jpeg)))
                    {
                        Assert.Equal(new Size(160, 120), picture.Size);
                        GatewayEncoderTests.AssertHalves(picture);
                    }
                }
            }
        }

        [Fact]
        public void Three_viewers_of_three_channels_get_video_at_once()
        {
            using (var folder = new ServerFolder())
            {
                var channels = new[] { folder.AddChannel(string.Empty), folder.AddChannel("cover"), folder.AddChannel("color:2060A0") };
                using (var server = new LicensedServer(folder))
                using (var gateway = new RunningGateway(folder.Config, folder.ServerId))
                {
                    ServicePointManager.FindServicePoint(new Uri(gateway.BaseUrl)).ConnectionLimit = channels.Length;   // this client's own limit
                    var responses = channels.Select(c => gateway.Get("/mobile?" + Query(c), 30000)).ToList();
                    try
                    {
                        // All three stay open: each needs a connection of its own to the server.
                        foreach (var response in responses)
                            Assert.True(ReadJpeg(response.GetResponseStream(), TimeSpan.FromSeconds(20)) != null, "A viewer got no picture: " + gateway.ReadLog());
                    }
                    finally
                    {
                        responses.ForEach(r => r.Close());
                    }
                }
            }
        }

        [Fact]
        public void A_channel_watched_a_second_time_gets_its_picture_again()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                using (var gateway = new RunningGateway(folder.Config, folder.ServerId))
                {
                    using (var first = gateway.Get("/video?" + Query(channel), 30000))
                        Assert.NotNull(ReadJpeg(first.GetResponseStream(), TimeSpan.FromSeconds(20)));
                    // The viewer left: the gateway lets go of the channel's stream, the server of its request and its camera.
                    Assert.True(WaitFor(() => server.Server.LiveStreamRequests() == 0, TimeSpan.FromSeconds(30)), "The server kept the stream: " + gateway.ReadLog() + folder.ReadLog());
                    using (var second = gateway.Get("/video?" + Query(channel), 30000))
                        Assert.True(ReadJpeg(second.GetResponseStream(), TimeSpan.FromSeconds(20)) != null, "No picture the second time: " + gateway.ReadLog());
                }
            }
        }

        [Fact]
        public void The_server_lets_go_of_a_live_stream_whose_client_left_while_no_frame_came()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(Path.Combine(folder.Path, "missing.h264"));   // a camera that gives no frame
                using (var server = new LicensedServer(folder))
                {
                    // The request as the gateway sends it for a channel's video.
                    var auth = new AuthInfo(ServerFolder.UserName, MD5Helper.MD5HashWithCheckEmpty(ServerFolder.Password));
                    var body = SerializationHelper.Serialize(new ProxyServerStreamedRequest(server.ServerUrl, new ProxyRequest(server.ServerUrl, channel.Id, auth, Guid.NewGuid(), true, false)));
                    var request = (HttpWebRequest)WebRequest.Create(server.ServerUrl);
                    request.Method = "POST";
                    request.Proxy = null;
                    request.Timeout = request.ReadWriteTimeout = 20000;
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                    using (var response = request.GetResponse())
                        Assert.Equal(4, response.GetResponseStream().Read(new byte[4], 0, 4));   // a frame's length: what keeps the answer alive
                    Assert.True(WaitFor(() => server.Server.LiveStreamRequests() == 0, TimeSpan.FromSeconds(30)), "The server's request still waits for frames");
                }
            }
        }

        [Fact]
        public void An_event_of_a_channel_s_analyst_reaches_the_events_route_and_its_recording_the_status()
        {
            using (var folder = new ServerFolder())
            {
                foreach (var plugin in new[] { "016_SmokeFireDetectorLogic.dll", "051_FireDetectorLogics.dll", "051_FireDetectorLogics.dll.config", "libsfd64.so" })
                    folder.AddPlugin(plugin);
                Directory.CreateDirectory(Path.Combine(folder.Path, "Plugins", "SmokeFireDetector", "Resources", "SmokeClassifier"));
                var flames = Path.Combine(folder.Path, "flames");
                Directory.CreateDirectory(flames);
                ChannelTests.WriteScene(Path.Combine(flames, "1.jpg"), null);
                ChannelTests.WriteScene(Path.Combine(flames, "2.jpg"), Color.FromArgb(220, 120, 50));
                var channel = folder.AddChannel(flames, ChannelTests.FireAnalyst);
                channel.AnalystsSettings[ChannelTests.FireAnalyst] = SerializationHelper.Serialize(new SmokeFireDetectorLogic.SmokeFireDetectorSettings { DetectFire = true, FireLogicType = SmokeFireDetectorLogic.FireLogicType.FastAlarm });
                channel.ArchiveEnabled = true;
                using (var server = new LicensedServer(folder))
                using (var gateway = new RunningGateway(folder.Config, folder.ServerId, serverFolder: folder.Path))
                {
                    using (var response = gateway.Get("/events?" + Query(channel), 30000))
                    {
                        // The channel's first event carries its state: the archive records.
                        var part = ReadUntil(response.GetResponseStream(), "</ArchiveRecChangedEvent>", TimeSpan.FromSeconds(40));
                        Assert.True(part != null, "No event came: " + gateway.ReadLog());
                        Assert.Contains("On", part);
                    }
                    var status = Encoding.UTF8.GetString(RunningGateway.ReadAll(gateway.Post("/channelstatus?" + Query(channel), Encoding.UTF8.GetBytes("[\"" + channel.Id + "\"]"), "application/json")));
                    Assert.Contains("ChannelId=\"" + channel.Id + "\" IsRecording=\"true\"", status);
                }
            }
        }

        private static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > timeout)
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }

        /// <summary>The text of the stream up to the end mark, or null when the mark does not come in time.</summary>
        private static string ReadUntil(Stream stream, string mark, TimeSpan timeout)
        {
            var text = new StringBuilder();
            var buffer = new byte[4096];
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < timeout)
            {
                int count = stream.Read(buffer, 0, buffer.Length);
                if (count <= 0)
                    return null;
                text.Append(Encoding.UTF8.GetString(buffer, 0, count));
                int end = text.ToString().IndexOf(mark, StringComparison.Ordinal);
                if (end >= 0)
                    return text.ToString(0, end + mark.Length);
            }
            return null;
        }

        /// <summary>The first whole JPEG picture (its start marker to its end marker) that comes on the stream in time, or null.</summary>
        private static byte[] ReadJpeg(Stream stream, TimeSpan timeout)
        {
            var buffer = new byte[4096];
            var picture = new MemoryStream();
            var watch = Stopwatch.StartNew();
            bool started = false;
            int previous = -1;
            while (watch.Elapsed < timeout)
            {
                int count = stream.Read(buffer, 0, buffer.Length);
                if (count <= 0)
                    return null;
                for (int i = 0; i < count; i++)
                {
                    if (!started && previous == 0xFF && buffer[i] == 0xD8)
                    {
                        started = true;
                        picture.WriteByte(0xFF);
                    }
                    if (started)
                        picture.WriteByte(buffer[i]);
                    if (started && previous == 0xFF && buffer[i] == 0xD9)
                        return picture.ToArray();
                    previous = buffer[i];
                }
            }
            return null;
        }
    }
}
