using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Backend.Tests.CrowdCounter007;
using Backend.Tests.PeopleCounting044;
using DepthCamera3D;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.TrackerNS;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using Gardalor.ScheduledReports.ReportResults;
using PeopleCounting.Common;
using PeopleCounting3D.Common;
using Xunit;

namespace Backend.Tests.PeopleCounting3D056
{
    /// <summary>The 3D counter's analyst against the camera's stand-in on this machine (port 12345, as the analyst calls).</summary>
    [Collection("3D camera port")]
    public class CameraAnalystTests
    {
        private const string Password = "secret";

        /// <summary>
        /// People walking straight down (x fixed) from y = from to y = to over the frames, one track each; heightMm
        /// per person.
        /// </summary>
        private static List<TrackFrame> Walks(params (int id, double x, double from, double to, int heightMm)[] people)
        {
            var lines = new List<string>();
            for (int i = 0; i <= 10; i++)
                lines.Add(string.Join(" ", people.Select(p => FormattableString.Invariant(
                    $"{p.id}:{p.x},{p.from + (p.to - p.from) * i / 10},{p.heightMm}"))));
            return TrackFrame.Parse(lines);
        }

        /// <summary>Loads the plug-ins of an assembly as the host does: each IPlugin class created and initialized.</summary>
        internal static void LoadPlugins(string assemblyName, IPluginHost host)
        {
            foreach (var type in System.Reflection.Assembly.Load(assemblyName).GetTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract))
                ((IPlugin)Activator.CreateInstance(type, true)).Initialize(host);
        }

        private static (VideoAnalyst analyst, List<RawEvent> events, InterfaceFake<IPluginHost> host) StartAnalyst(Guid channel, string password, GUISDK.ZoneBase zone = null)
        {
            var host = InterfaceFake<IPluginHost>.Create(null, out var hostCalls);
            LoadPlugins("024_part", host);
            LoadPlugins("056_part", host);
            Assert.Contains(hostCalls.Calls, c => c.Key == "RegisterExternalEvent" && (Type)c.Value[0] == typeof(PeopleCountingEvent));
            var analystType = (Type)hostCalls.Calls.Single(c => c.Key == "RegisterAnalyst").Value[0];

            var channelDescription = InterfaceFake<IChannelDescription>.Create((name, args) =>
                name == "get_IpAndPort" ? "127.0.0.1:554" : name == "get_Password" ? password : null);
            var configReader = InterfaceFake<IPluginsConfigReader>.Create((name, args) => name == "FindChannel" ? channelDescription : null);
            var archive = new ArchiveFake();
            var toolSet = InterfaceFake<IPluginAnalystToolSet>.Create((name, args) =>
                name == "get_ConfigReader" ? configReader : name == "get_ArchiveEventsReader" ? (object)archive.Reader : null);

            var analyst = (VideoAnalyst)Activator.CreateInstance(analystType);
            var events = new List<RawEvent>();
            analyst.GenerateEvent += (e, alarm) => { lock (events) { events.Add(e); archive.Add(channel, e); } };
            var settings = new ChannelSpecificSettings(1200, new System.Windows.Point(0, 0.5), new System.Windows.Point(1, 0.5), zone);
            analyst.Initialize(channel, toolSet, new PluginEnvironment { pluginSettings = new PluginSettings { channelSpecificSettings = settings } });
            return (analyst, events, hostCalls);
        }

        private static PeopleCountingEvent WaitForCounts(List<RawEvent> events, Func<PeopleCountingEvent, bool> done)
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (DateTime.UtcNow < until)
            {
                lock (events)
                {
                    var last = events.OfType<PeopleCountingEvent>().LastOrDefault();
                    if (last != null && done(last))
                        return last;
                }
                Thread.Sleep(50);
            }
            return null;
        }

        [Fact]
        public void Analyst_logs_in_to_the_camera_and_turns_its_counts_into_events_and_reports()
        {
            var channel = Guid.NewGuid();
            // Two people walk down across the line, one walks up, and a child walks down.
            var frames = Walks((1, 0.2, 0.1, 0.9, 1750), (2, 0.5, 0.2, 0.8, 1600), (3, 0.8, 0.9, 0.1, 1800), (4, 0.35, 0.1, 0.9, 1100));
            using (var camera = new DepthCameraStandIn(Password, frames))
            {
                camera.Start();
                var (analyst, events, _) = StartAnalyst(channel, Password);
                try
                {
                    var counts = WaitForCounts(events, e => e.InCount == 2 && e.OutCount == 1);
                    Assert.NotNull(counts);
                    Assert.Equal(channel, counts.AlertID);
                    Assert.Contains(camera.Received, c => c.StartsWith("s#1200#0.0000;0.5000#1.0000;0.5000#"));
                    Assert.Contains("ev#+#", camera.Received);

                    var report = (CsvReportResult)((IScheduledReportGenerator)analyst).GenerateReportAsync(
                        new PeopleCountingScheduledReportSettings(TimeSpan.FromHours(1))
                        {
                            Period = new ReportPeriod(DateTime.UtcNow.AddMinutes(1), TimeSpan.FromHours(1)),
                            ScheduledReportType = ScheduledReportType.Csv
                        }, CancellationToken.None).Result;
                    Assert.EndsWith(";2;1", report.Csv.Trim());
                }
                finally
                {
                    analyst.Dispose();
                }
            }
        }

        [Fact]
        public void Counts_that_come_in_two_pieces_are_read_whole()
        {
            var device = new TcpListener(IPAddress.Loopback, 12345);
            device.Start();
            try
            {
                var (analyst, events, _) = StartAnalyst(Guid.NewGuid(), Password);
                try
                {
                    var accept = device.AcceptTcpClientAsync();
                    Assert.True(accept.Wait(TimeSpan.FromSeconds(10)));
                    using (var client = accept.Result)
                    {
                        var stream = client.GetStream();
                        var first = Encoding.UTF8.GetBytes("!a#+#!c#12");
                        stream.Write(first, 0, first.Length);
                        Thread.Sleep(300);
                        var rest = Encoding.UTF8.GetBytes("#7#!p#");
                        stream.Write(rest, 0, rest.Length);
                        Assert.NotNull(WaitForCounts(events, e => e.InCount == 12 && e.OutCount == 7));
                    }
                }
                finally
                {
                    analyst.Dispose();
                }
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void A_wrong_password_gets_no_counts()
        {
            var frames = Walks((1, 0.2, 0.1, 0.9, 1750));
            using (var camera = new DepthCameraStandIn(Password, frames))
            {
                camera.Start();
                var (analyst, events, _) = StartAnalyst(Guid.NewGuid(), "wrong");
                try
                {
                    Thread.Sleep(1500);
                    Assert.Contains(camera.Received, c => c.StartsWith("a#"));
                    Assert.DoesNotContain(camera.Received, c => c.StartsWith("s#"));
                    Assert.Empty(events.OfType<PeopleCountingEvent>());
                }
                finally
                {
                    analyst.Dispose();
                }
            }
        }

        [Fact]
        public void With_a_zone_set_by_hand_only_people_in_it_are_counted()
        {
            // The zone: the left half of the frame.
            var zone = new GUISDK.ZoneBase(4, 3);
            for (int row = 0; row < 3; row++)
                for (int column = 2; column < 4; column++)
                    zone.Map[row, column] = 0;
            var frames = Walks((1, 0.2, 0.1, 0.9, 1750), (2, 0.7, 0.1, 0.9, 1750), (3, 0.3, 0.9, 0.1, 1750));
            using (var camera = new DepthCameraStandIn(Password, frames))
            {
                camera.Start();
                var (analyst, events, _) = StartAnalyst(Guid.NewGuid(), Password, zone);
                try
                {
                    Assert.NotNull(WaitForCounts(events, e => e.InCount == 1 && e.OutCount == 1));
                    Assert.Contains(camera.Received, c => c.EndsWith("#4;3;110011001100"));
                    Thread.Sleep(500);
                    Assert.Equal(1, events.OfType<PeopleCountingEvent>().Last().InCount);
                }
                finally
                {
                    analyst.Dispose();
                }
            }
        }
    }
}
