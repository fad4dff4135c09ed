using System;
using System.Linq;
using System.Windows;
using Backend.Tests.Analysts14;
using Backend.Tests.MainServer041;
using DepthCamera3D;
using Gardalor.Util;
using PeopleCounting3D.Common;
using Xunit;

namespace Backend.Tests.PeopleCounting3D056
{
    /// <summary>The 3D counter's plug-ins loaded by the main server's plug-in host, its analyst run on a channel whose address is the 3D camera's stand-in.</summary>
    [Collection("3D camera port")]
    public class CameraHostTests
    {
        private static readonly Guid PeopleCounter3D = new Guid("19E81851-F745-4F71-AE70-1D4B7BC3900B");

        [Fact]
        public void The_analyst_on_a_channel_turns_the_camera_s_counts_into_events_in_the_archive_of_events()
        {
            using (var folder = new ServerFolder())
            {
                foreach (var file in new[] { "024_part.dll", "056_part.dll", "zlib.net.dll", "044_part.dll", "PeopleCounting.Common.dll" })
                    folder.AddPlugin(file);
                var channel = folder.AddChannel("127.0.0.1", PeopleCounter3D);
                channel.IpAndPort = "127.0.0.1:554";
                channel.Password = "secret";
                channel.AnalystsSettings[PeopleCounter3D] = SerializationHelper.Serialize(new ChannelSpecificSettings(1200, new Point(0, 0.5), new Point(1, 0.5), null));
                // One person walking down across the line.
                var tracks = TrackFrame.Parse(Enumerable.Range(0, 11).Select(i => FormattableString.Invariant($"1:0.5,{0.1 + 0.08 * i},1750")));
                using (var camera = new DepthCameraStandIn("secret", tracks))
                {
                    camera.Start();
                    using (var server = new LicensedServer(folder))
                    {
                        Assert.Equal(new[] { "PeopleCountingAnalyst" }, server.Server.Analysts(channel.Id));
                        Assert.True(HostRun.WaitForEvent(server, channel.Id, "PeopleCountingEvent"));
                        Assert.Contains("ev#+#", camera.Received);
                    }
                }
            }
        }
    }
}
