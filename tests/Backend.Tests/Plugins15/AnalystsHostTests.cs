using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using AbandonedObject.Common;
using ActivityMonitoring.Common;
using Backend.Tests.Analysts14;
using Backend.Tests.MainServer041;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.Plugins15
{
    /// <summary>The abandoned-object and activity analysts loaded by the main server's plug-in host and run on channels of the stand-in camera.</summary>
    public class AnalystsHostTests
    {
        private static readonly Guid AbandonedObjects = new Guid("EDF48EE0-55B0-75C0-93A0-98E739AA6124");
        private static readonly Guid Activity = new Guid("C1E048A3-362B-4902-B588-51EA50A4B497");

        /// <summary>A light grey 320x240 scene, with a dark bag in it or not.</summary>
        private static void WriteScene(string file, bool withBag)
        {
            using (var bitmap = new Bitmap(320, 240, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.FromArgb(200, 200, 200));
                    if (withBag)
                        g.FillRectangle(Brushes.Black, 140, 100, 40, 40);
                }
                bitmap.Save(file + ".tmp", ImageFormat.Jpeg);
            }
            File.Copy(file + ".tmp", file, true);
        }

        [Fact]
        public void A_bag_left_in_view_and_motion_in_a_zone_reach_the_archive_of_events()
        {
            using (var folder = new ServerFolder())
            {
                foreach (var file in new[] { "010_Common.dll", "038_part.dll", "047_Bricks.dll", "047_Bricks.dll.config", "libBricksInvokators64.so",
                             "ActivityMonitoring.Common.dll", "019_part.dll" })
                    folder.AddPlugin(file);
                var scene = Path.Combine(folder.Path, "scene.jpg");
                WriteScene(scene, false);
                var bag = folder.AddChannel(scene, AbandonedObjects);
                var settings = AbandonedObjectSettings.DefaultSettings();
                settings.AlarmTimeSec = 5;
                bag.AnalystsSettings[AbandonedObjects] = SerializationHelper.Serialize(settings);
                // The stand-in camera's default picture: a bright square moving across a grey one.
                var motion = folder.AddChannel(string.Empty, Activity);
                var activity = new ActivityMonitoringSettings();
                activity.MonitoringZones.Add(new MonitoringZone { Name = "all", InactiveTime = TimeSpan.FromSeconds(10) });
                motion.AnalystsSettings[Activity] = SerializationHelper.Serialize(activity);
                using (var server = new LicensedServer(folder))
                {
                    Assert.Equal(new[] { "AbandonedObjectDetector" }, server.Server.Analysts(bag.Id));
                    Assert.Equal(new[] { "ActivityMonitoringAnalyst" }, server.Server.Analysts(motion.Id));
                    Assert.True(HostRun.WaitForEvent(server, motion.Id, "ActivityMonitoringActiveEvent"));
                    Thread.Sleep(3000);
                    WriteScene(scene, true);
                    Assert.True(HostRun.WaitForEvent(server, bag.Id, "AbandonedObjectAlertEvent", 30));
                }
            }
        }
    }
}
