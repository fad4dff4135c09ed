using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Backend.Tests.Gateway053;
using Backend.Tests.MainServer041;
using SolveTro;
using Xunit;

namespace Backend.Tests.BrowserClient036
{
    /// <summary>
    /// The browser client against the main server (behind its licence check): login, configuration, and a channel's live
    /// frames through the server's /data, which relays them from the mobile gateway that runs beside the server.
    /// </summary>
    public class MainServerTests
    {
        [Fact]
        public void The_client_logs_in_reads_the_channels_it_may_watch_and_gets_their_frames()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                using (var gateway = new RunningGateway(folder.Config, folder.ServerId, port: folder.GatewayPort))
                {
                    var refused = new CallevelGorizontManager();
                    ConfigLoadedEventArgs refusal = null;
                    var answered = new ManualResetEvent(false);
                    refused.ConfigLoadedEvent += (o, a) => { refusal = a; answered.Set(); };
                    refused.GetConfigAsync("127.0.0.1", folder.Port.ToString(), ServerFolder.UserName, "wrong");
                    Assert.True(answered.WaitOne(10000));
                    Assert.Equal(ConfigLoadedEventArgs.StatusResult.IncorrectLogin, refusal.Result);

                    var manager = new CallevelGorizontManager();
                    var loaded = new ManualResetEvent(false);
                    manager.ConfigLoadedEvent += (o, a) => loaded.Set();
                    manager.GetConfigAsync("127.0.0.1", folder.Port.ToString(), ServerFolder.UserName, ServerFolder.Password);
                    Assert.True(loaded.WaitOne(10000));
                    var description = manager.AvailableChannels.Single();
                    Assert.Equal(channel.Id, description.Id);
                    Assert.Equal(VideoStreamFormats.MJPEG, description.MainStreamFormat);

                    var pictures = new BlockingCollection<FrameInfo>();
                    manager.StartCamera(channel.Id, pictures.Add, xml => { }, null, 320, 240, false, 10);
                    FrameInfo picture = null;
                    for (var i = 0; i < 30 && picture == null; i++)
                    {
                        manager.UpdateCameras();
                        pictures.TryTake(out picture, 1000);
                    }
                    Assert.True(picture != null, "No frame came: " + folder.ReadLog() + gateway.ReadLog());
                    Assert.Equal(new byte[] { 0xFF, 0xD8 }, picture.Frame.Take(2).ToArray());
                    manager.StopCamera(channel.Id, pictures.Add);
                }
            }
        }
    }
}
