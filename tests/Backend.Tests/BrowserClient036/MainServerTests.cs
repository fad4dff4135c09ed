using System.Linq;
using System.Threading;
using Backend.Tests.MainServer041;
using SolveTro;
using Xunit;

namespace Backend.Tests.BrowserClient036
{
    /// <summary>
    /// The browser client against the main server (behind its licence check): login and configuration. (Its live frames
    /// come through the server's /data, which relays them from the mobile gateway that runs beside the server.)
    /// </summary>
    public class MainServerTests
    {
        [Fact]
        public void The_client_logs_in_and_reads_the_channels_it_may_watch()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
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
                }
            }
        }
    }
}
