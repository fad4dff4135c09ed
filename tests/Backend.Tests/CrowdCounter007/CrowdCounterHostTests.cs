using System;
using System.Collections.Generic;
using System.Windows;
using Backend.Tests.Analysts14;
using Backend.Tests.MainServer041;
using CrowdCounter.Common;
using Gardalor.Analysis;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.CrowdCounter007
{
    /// <summary>The crowd counter's plug-ins loaded by the main server's plug-in host, its analyst run on a channel of the stand-in camera.</summary>
    public class CrowdCounterHostTests
    {
        private static readonly Guid CrowdAnalyst = new Guid("65051ABD-6493-4078-A187-628A1E04FCEF");

        [Fact]
        public void The_analyst_on_a_channel_counts_the_moving_square_and_its_alarm_reaches_the_archive_of_events()
        {
            using (var folder = new ServerFolder())
            {
                folder.AddPlugin("CrowdCounter.Common.dll");
                folder.AddPlugin("007_part.dll");
                // The stand-in camera's default picture: a bright square moving across a grey one.
                var channel = folder.AddChannel(string.Empty, CrowdAnalyst);
                channel.AnalystsSettings[CrowdAnalyst] = SerializationHelper.Serialize(new CrowdCounterSettings
                {
                    DetectionAreas = new List<DetectZoneDef> { new DetectZoneDef { Name = "all", Zone = new Rect(0, 0, 1, 1), CntMed = 0, CntMax = 0 } }
                });
                using (var server = new LicensedServer(folder))
                {
                    Assert.Equal(new[] { "CrowdCounterPlugin" }, server.Server.Analysts(channel.Id));
                    Assert.True(HostRun.WaitForEvent(server, channel.Id, "CrowdCountAlertEvent"));
                    Assert.Contains("CrowdCountEvent", server.Server.ArchivedEvents(channel.Id));
                }
            }
        }

        [Fact]
        public void The_perspective_set_on_the_channel_reaches_the_analyst()
        {
            using (var folder = new ServerFolder())
            {
                folder.AddPlugin("CrowdCounter.Common.dll");
                folder.AddPlugin("007_part.dll");
                var channel = folder.AddChannel(string.Empty, CrowdAnalyst);
                // Without a perspective the moving square's edges count for a few dozen people; with people a
                // five-hundredth of the frame high, for hundreds.
                channel.AnalystsSettings[CrowdAnalyst] = SerializationHelper.Serialize(new CrowdCounterSettings
                {
                    DetectionAreas = new List<DetectZoneDef> { new DetectZoneDef { Name = "all", Zone = new Rect(0, 0, 1, 1), CntMed = 200, CntMax = 200 } }
                });
                channel.PerspectiveEnable = true;
                channel.PerspectiveSettings = new PerspectiveInitialiseSettings { X1 = 0.5, Y1 = 0, H1 = 0.002, X2 = 0.5, Y2 = 1, H2 = 0.002 };
                using (var server = new LicensedServer(folder))
                    Assert.True(HostRun.WaitForEvent(server, channel.Id, "CrowdCountAlertEvent"));
            }
        }
    }
}
