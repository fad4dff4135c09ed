using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using SmokeFireDetectorLogic;
using Tampering.Common;
using Xunit;

namespace Backend.Tests.MainServer041
{
    /// <summary>
    /// The server's channels behind its licence check (LicensedServer): the stand-in camera's frames reach a client's
    /// request, and the plug-in host's analysts run on them and raise their events into the server's archive of events.
    /// </summary>
    public class ChannelTests
    {
        internal static readonly Guid FireAnalyst = new Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220");
        private static readonly Guid TamperingAnalyst = new Guid("37ea4b56-949b-4ab7-b8a7-80eb116bf56d");

        [Fact]
        public void A_channel_s_live_frames_reach_a_client_request()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                {
                    var request = new ProxyRequest(server.ServerUrl, channel.Id, new AuthInfo(ServerFolder.UserName, MD5Helper.MD5HashWithCheckEmpty(ServerFolder.Password)), Guid.NewGuid(), true, false);
                    using (var client = new ServerRequestClient(request) { TimeoutMs = 20000 })
                    {
                        var frames = client.ReadAnswers().OfType<FrameRef>().Take(3).ToList();
                        Assert.Equal(3, frames.Count);
                        var first = frames[0].FrameWrapper.Frame.UndecodedRefData;
                        using (var bitmap = new Bitmap(new MemoryStream(first.Buffer, first.Offset, first.Length)))
                            Assert.Equal(new Size(320, 240), bitmap.Size);
                    }
                }
            }
        }

        [Fact]
        public void A_channel_added_again_takes_the_place_of_the_running_one()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                {
                    server.Server.AddAgain(channel.Id);
                    var request = new ProxyRequest(server.ServerUrl, channel.Id, new AuthInfo(ServerFolder.UserName, MD5Helper.MD5HashWithCheckEmpty(ServerFolder.Password)), Guid.NewGuid(), true, false);
                    using (var client = new ServerRequestClient(request) { TimeoutMs = 20000 })
                        Assert.Single(client.ReadAnswers().OfType<FrameRef>().Take(1));
                }
            }
        }

        [Fact]
        public void A_channel_added_after_the_analysers_stopped_does_not_analyse()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                    Assert.False(server.Server.AnalysesWhenAddedAfterStop(channel.Id));
            }
        }

        [Fact]
        public void Plugin_analysts_run_on_a_channel_and_their_fire_alarm_reaches_the_archive_of_events()
        {
            using (var folder = new ServerFolder())
            {
                foreach (var file in new[] { "016_SmokeFireDetectorLogic.dll", "051_FireDetectorLogics.dll", "051_FireDetectorLogics.dll.config", "libsfd64.so" })
                    folder.AddPlugin(file);
                Directory.CreateDirectory(Path.Combine(folder.Path, "Plugins", "SmokeFireDetector", "Resources", "SmokeClassifier"));
                var flames = Path.Combine(folder.Path, "flames");
                Directory.CreateDirectory(flames);
                WriteScene(Path.Combine(flames, "1.jpg"), null);
                WriteScene(Path.Combine(flames, "2.jpg"), Color.FromArgb(220, 120, 50));
                WriteScene(Path.Combine(flames, "3.jpg"), Color.FromArgb(180, 100, 50));
                var fire = folder.AddChannel(flames, FireAnalyst);
                fire.AnalystsSettings[FireAnalyst] = SerializationHelper.Serialize(new SmokeFireDetectorSettings { DetectFire = true, FireLogicType = FireLogicType.FastAlarm });
                using (var server = new LicensedServer(folder))
                {
                    Assert.Equal(new[] { "SmokeFireAnalyst" }, server.Server.Analysts(fire.Id));
                    var watch = Stopwatch.StartNew();
                    while (!server.Server.ArchivedEvents(fire.Id).Contains("FireAlarmEvent") && watch.Elapsed < TimeSpan.FromSeconds(20))
                        Thread.Sleep(200);
                    Assert.Contains("FireAlarmEvent", server.Server.ArchivedEvents(fire.Id));
                }
            }
        }

        [Fact]
        public void A_channel_stopped_and_started_again_runs_each_analyst_once()
        {
            using (var folder = new ServerFolder())
            {
                var channel = AddTamperingChannel(folder);
                using (var server = new LicensedServer(folder))
                {
                    server.Server.StopAndStart(channel.Id);
                    Assert.Equal(new[] { "TamperingAnalyst" }, server.Server.Analysts(channel.Id));
                }
            }
        }

        [Fact]
        public void A_reserved_channel_stopped_and_started_again_analyses_again()
        {
            using (var folder = new ServerFolder())
            {
                var channel = AddTamperingChannel(folder);
                channel.ServerId = Guid.NewGuid();
                folder.Config.BindChannelToReservedServer(channel.Id, folder.ServerId);
                using (var server = new LicensedServer(folder))
                {
                    server.Server.StartReservedTwice(channel.Id);
                    // More than the frames that the channel's decoding sink (3) may still hold from before the stop.
                    long frames = server.Server.AnalysedFrames(channel.Id);
                    Assert.True(WaitFor(() => server.Server.AnalysedFrames(channel.Id) > frames + 3));
                }
            }
        }

        [Fact]
        public void The_tampering_alert_of_a_covered_lens_reaches_the_archive_of_events_and_a_glare_raises_none()
        {
            using (var folder = new ServerFolder())
            {
                folder.AddPlugin("040_hnmC6TeB8rrQBVXJqCUJVGA0THFb.dll");
                folder.AddPlugin("Tampering.Common.dll");
                var coveredFile = Path.Combine(folder.Path, "covered.jpg");
                var glareFile = Path.Combine(folder.Path, "glare.jpg");
                WriteScene(coveredFile, null);
                WriteScene(glareFile, null);
                var covered = folder.AddChannel(coveredFile, TamperingAnalyst);
                covered.AnalystsSettings[TamperingAnalyst] = SerializationHelper.Serialize(new TamperingSettings { Enum = TamperingType.CameraCovered });
                var glare = folder.AddChannel(glareFile, TamperingAnalyst);
                using (var server = new LicensedServer(folder))
                {
                    Assert.Equal(new[] { "TamperingAnalyst" }, server.Server.Analysts(covered.Id));
                    Assert.True(WaitFor(() => server.Server.AnalysedFrames(covered.Id) > 0 && server.Server.AnalysedFrames(glare.Id) > 0));
                    // The analysts look for tampering 15 s after they started (before their first frame), against the background learnt by then.
                    Thread.Sleep(16000);
                    Replace(coveredFile, file => WriteFlat(file, Color.FromArgb(12, 12, 12)));
                    Replace(glareFile, file => WriteScene(file, Color.White));
                    long glareFrames = server.Server.AnalysedFrames(glare.Id);
                    Assert.True(WaitFor(() => server.Server.ArchivedEvents(covered.Id).Contains("TamperingAlertEvent")));
                    Assert.True(WaitFor(() => server.Server.AnalysedFrames(glare.Id) > glareFrames + 30));
                    Assert.Empty(server.Server.ArchivedEvents(glare.Id));
                }
            }
        }

        /// <summary>A channel of the tampering plug-in's analyst on a still scene.</summary>
        private static Gardalor.Config.SecChannel AddTamperingChannel(ServerFolder folder)
        {
            folder.AddPlugin("040_hnmC6TeB8rrQBVXJqCUJVGA0THFb.dll");
            folder.AddPlugin("Tampering.Common.dll");
            var file = Path.Combine(folder.Path, "scene.jpg");
            WriteScene(file, null);
            return folder.AddChannel(file, TamperingAnalyst);
        }

        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(30))
                Thread.Sleep(200);
            return condition();
        }

        /// <summary>The camera's picture file changes at once (a frame is never read half written).</summary>
        private static void Replace(string file, Action<string> write)
        {
            write(file + ".new.jpg");
            File.Replace(file + ".new.jpg", file, null);
        }

        private static void WriteFlat(string file, Color color)
        {
            using (var bitmap = new Bitmap(640, 480, PixelFormat.Format24bppRgb))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(color);
                bitmap.Save(file, ImageFormat.Jpeg);
            }
        }

        /// <summary>A 640x480 grey checkerboard with a 160x120 patch of the colour at (320, 240).</summary>
        internal static void WriteScene(string file, Color? patch)
        {
            using (var bitmap = new Bitmap(640, 480, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < 480; y++)
                    for (int x = 0; x < 640; x++)
                    {
                        int v = ((x / 8) + (y / 8)) % 2 == 0 ? 90 : 130;
                        bitmap.SetPixel(x, y, patch.HasValue && x >= 320 && x < 480 && y >= 240 && y < 360 ? patch.Value : Color.FromArgb(v, v, v));
                    }
                bitmap.Save(file, ImageFormat.Jpeg);
            }
        }
    }
}
