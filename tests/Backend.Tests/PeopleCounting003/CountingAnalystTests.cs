using System;
using System.Collections.Generic;
using System.Linq;
using Backend.Tests.CrowdCounter007;
using Backend.Tests.PeopleCounting044;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.TrackerNS;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.PeopleCounting003
{
    public class CountingAnalystTests
    {
        [Fact]
        public void Analyst_counts_people_crossing_its_line_from_the_frames_it_is_given()
        {
            var channel = Guid.NewGuid();
            var archive = new ArchiveFake();
            var configReader = InterfaceFake<IPluginsConfigReader>.Create();
            var toolSet = InterfaceFake<IPluginAnalystToolSet>.Create((name, args) =>
                name == "get_ConfigReader" ? configReader : name == "get_ArchiveEventsReader" ? (object)archive.Reader : null);
            var settings = LineCrossingTests.Settings();

            var analyst = new PeopleCountingPlugin();
            var events = new List<Tuple<RawEvent, bool>>();
            analyst.GenerateEvent += (e, alarm) => events.Add(Tuple.Create(e, alarm));
            analyst.Initialize(channel, toolSet, new PluginEnvironment { pluginSettings = new PluginSettings { channelSpecificSettings = settings } });
            var start = DateTime.UtcNow;
            foreach (var frame in LineCrossingTests.Walk(4, start).Concat(LineCrossingTests.Walk(-4, start.AddMilliseconds(1800), left: 20)))
                analyst.Process(frame, null, null);

            var crossings = events.Select(e => e.Item1).OfType<PeopleCountingEventRealTimeEvent>().ToList();
            Assert.Equal(1, crossings.Sum(e => e.InCount));
            Assert.Equal(1, crossings.Sum(e => e.OutCount));
            // Each frame also tells the frame rate it came at (frames every 100 ms: 10 fps, not low).
            var fps = events.Select(e => e.Item1).OfType<PeopleCountingCriticalFpsEvent>().Last();
            Assert.False(fps.IsCritical);
            Assert.InRange(fps.Fps, 9, 11);
            Assert.Equal(settings.Alerts[0].Points, ((ChannelSettings)analyst.ProcessCommand(new Command(CommandType.GetChannelSettings))).Alerts.Single().Points);
        }
    }
}
