using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Backend.Tests.Analysts14;
using Backend.Tests.MainServer041;
using Backend.Tests.PeopleCounting044;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.PeopleCounting003
{
    /// <summary>The people counter (003 with 044's counting) loaded by the main server's plug-in host, its analyst run on a channel of the stand-in camera.</summary>
    public class CountingHostTests
    {
        private static readonly Guid PeopleCounter = new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C");

        [Fact]
        public void The_analyst_on_a_channel_counts_a_person_crossing_its_line_into_the_archive_of_events()
        {
            using (var folder = new ServerFolder())
            {
                foreach (var file in new[] { "003_part.dll", "044_part.dll", "PeopleCounting.Common.dll", "002_part.dll", "002_part.dll.config", "libTracker64.so",
                             "047_Bricks.dll", "047_Bricks.dll.config", "libBricksInvokators64.so", "062_part.dll", "GUI.dll" })
                    folder.AddPlugin(file);
                // A person walking down across the line, one JPEG a frame (the camera plays the folder in turn).
                var walk = Path.Combine(folder.Path, "walk");
                Directory.CreateDirectory(walk);
                int n = 0;
                foreach (var frame in LineCrossingTests.Walk(4, DateTime.UtcNow))
                    using (var bitmap = new System.Drawing.Bitmap(frame.Width, frame.Height, frame.Stride, PixelFormat.Format24bppRgb, Marshal.UnsafeAddrOfPinnedArrayElement(frame.Data, 0)))
                        bitmap.Save(Path.Combine(walk, (n++).ToString("D3") + ".jpg"), ImageFormat.Jpeg);
                var channel = folder.AddChannel(walk, PeopleCounter);
                channel.AnalystsSettings[PeopleCounter] = SerializationHelper.Serialize(LineCrossingTests.Settings());
                using (var server = new LicensedServer(folder))
                {
                    Assert.Equal(new[] { "PeopleCountingPlugin" }, server.Server.Analysts(channel.Id));
                    Assert.True(HostRun.WaitForEvent(server, channel.Id, "PeopleCountingEventRealTimeEvent"));
                }
            }
        }
    }
}
