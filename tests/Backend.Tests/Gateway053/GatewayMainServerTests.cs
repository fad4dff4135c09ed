using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Backend.Tests.MainServer041;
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
                    Assert.True(ReadsJpeg(response.GetResponseStream(), TimeSpan.FromSeconds(30)), "No frame came: " + gateway.ReadLog());
                }
            }
        }

        /// <summary>Whether a whole JPEG picture (its start and end markers) comes on the stream in time.</summary>
        private static bool ReadsJpeg(Stream stream, TimeSpan timeout)
        {
            var buffer = new byte[4096];
            var watch = Stopwatch.StartNew();
            bool started = false;
            int previous = -1;
            while (watch.Elapsed < timeout)
            {
                int count = stream.Read(buffer, 0, buffer.Length);
                if (count <= 0)
                    return false;
                for (int i = 0; i < count; i++)
                {
                    if (previous == 0xFF && buffer[i] == 0xD8)
                        started = true;
                    else if (started && previous == 0xFF && buffer[i] == 0xD9)
                        return true;
                    previous = buffer[i];
                }
            }
            return false;
        }
    }
}
