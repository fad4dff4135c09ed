using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Backend.Tests.Analysts14;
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
        /// <summary>The analyst that the plug-in's entry registers, created and initialized on a channel as the channel code does.</summary>
        private static VideoAnalyst Start(ChannelSettings settings, List<RawEvent> events, AnalystHost host = null)
        {
            host = host ?? new AnalystHost();
            new TrackerCountingPlugin().Initialize(host);
            var analyst = (VideoAnalyst)Activator.CreateInstance(host.Analysts.Single());
            var configReader = InterfaceFake<IPluginsConfigReader>.Create();
            var archive = new ArchiveFake();
            var toolSet = InterfaceFake<IPluginAnalystToolSet>.Create((name, args) =>
                name == "get_ConfigReader" ? configReader : name == "get_ArchiveEventsReader" ? (object)archive.Reader : null);
            analyst.GenerateEvent += (e, alarm) => events.Add(e);
            analyst.Initialize(Guid.NewGuid(), toolSet, new PluginEnvironment { pluginSettings = new PluginSettings { channelSpecificSettings = settings } });
            return analyst;
        }

        private static IEnumerable<ImageData> DownAndUp(DateTime start) =>
            LineCrossingTests.Walk(4, start).Concat(LineCrossingTests.Walk(-4, start.AddMilliseconds(1800), left: 20));

        private static long[] Crossings(List<RawEvent> events)
        {
            var crossings = events.OfType<PeopleCountingEventRealTimeEvent>().ToList();
            return new[] { crossings.Sum(e => e.InCount), crossings.Sum(e => e.OutCount) };
        }

        [Fact]
        public void The_registered_analyst_counts_people_crossing_its_line_from_the_frames_it_is_given()
        {
            var host = new AnalystHost();
            var events = new List<RawEvent>();
            var settings = LineCrossingTests.Settings();
            var analyst = Start(settings, events, host);
            foreach (var frame in DownAndUp(DateTime.UtcNow))
                analyst.Process(frame, null, null);

            Assert.Contains(typeof(PeopleCountingEventRealTimeEvent), host.Events);
            Assert.Equal(new long[] { 1, 1 }, Crossings(events));
            // Each frame also tells the frame rate it came at (frames every 100 ms: 10 fps, not low).
            var fps = events.OfType<PeopleCountingCriticalFpsEvent>().Last();
            Assert.False(fps.IsCritical);
            Assert.InRange(fps.Fps, 9, 11);
            Assert.Equal(settings.Alerts[0].Points, ((ChannelSettings)analyst.ProcessCommand(new Command(CommandType.GetChannelSettings))).Alerts.Single().Points);
        }

        [Fact]
        public void The_zone_set_on_the_analyst_moves_the_line_and_turns_the_direction()
        {
            var events = new List<RawEvent>();
            var analyst = (PeopleCountingPlugin)Start(LineCrossingTests.Settings(), events);
            var zone = analyst.Zone;
            analyst.Zone = new PeopleCountingZone(zone.LinePoint1, zone.LinePoint2, zone.ClusterSize, false, zone.FullFrameOpticalFlow, zone.Sensitivity);
            var start = DateTime.UtcNow;
            // Walking down across the line enters while the first direction is entering; turned, it leaves.
            foreach (var frame in LineCrossingTests.Walk(4, start))
                analyst.Process(frame, null, null);
            Assert.Equal(new long[] { 0, 1 }, Crossings(events));
            Assert.False(analyst.Zone.IsFirstDirectionEnter);

            // A vertical line at the right edge: nobody walks across it.
            events.Clear();
            analyst.Zone = new PeopleCountingZone(new Point(0.95, 0), new Point(0.95, 1), zone.ClusterSize, true, zone.FullFrameOpticalFlow, zone.Sensitivity);
            foreach (var frame in DownAndUp(start.AddSeconds(10)))
                analyst.Process(frame, null, null);
            Assert.Equal(new long[] { 0, 0 }, Crossings(events));
        }

        [Fact]
        public void Frames_come_thinned_to_about_ten_a_second_and_a_slow_channel_is_told_as_critical()
        {
            var events = new List<RawEvent>();
            var analyst = Start(LineCrossingTests.Settings(), events);
            var start = DateTime.UtcNow;
            // 25 frames a second for 4 s: once the rate is measured, every second frame is analysed.
            for (int i = 0; i < 100; i++)
                analyst.Process(LineCrossingTests.Frame(start.AddMilliseconds(40 * i)), null, null);
            int analysed = events.OfType<PeopleCountingCriticalFpsEvent>().Count();
            Assert.InRange(analysed, 50, 65);
            Assert.InRange(events.OfType<PeopleCountingCriticalFpsEvent>().Last().Fps, 24, 26);

            // 4 frames a second: below 10, the frames are analysed (all but those while the measured rate still follows the
            // change) and the rate is told as critical.
            events.Clear();
            start = start.AddMilliseconds(4000);
            for (int i = 0; i < 30; i++)
                analyst.Process(LineCrossingTests.Frame(start.AddMilliseconds(250 * i)), null, null);
            var last = events.OfType<PeopleCountingCriticalFpsEvent>().Last();
            Assert.InRange(events.OfType<PeopleCountingCriticalFpsEvent>().Count(), 28, 30);
            Assert.True(last.IsCritical);
            Assert.InRange(last.Fps, 3.5, 4.5);
        }

        [Fact]
        public void The_settings_preview_counts_for_the_dialog_and_raises_no_events()
        {
            // As the settings dialog runs its preview analyst (PeopleCountingSettingsPlugin.CreateAnalyst).
            var analyst = new PeopleCountingPlugin();
            var events = new List<RawEvent>();
            analyst.GenerateEvent += (e, alarm) => events.Add(e);
            analyst.SetHost(true);
            var channel = Guid.NewGuid();
            ((VideoAnalyst)analyst).SetSettings(channel, null, new PluginSettings { channelSpecificSettings = LineCrossingTests.Settings() });
            analyst.OnClientSettingsStart(channel);
            analyst.OffRecognitionPeopleCount(true);
            ((MotionDetector)analyst.GetMotionDetector()).AddFullFrameZone();
            analyst.SubscribeEngineEvents();
            long inCount = 0, outCount = 0;
            var fpsReports = 0;
            analyst.CountChanged += (i, o) => { inCount += i; outCount += o; };
            analyst.FpsReported += (warning, fps) => fpsReports++;

            foreach (var frame in DownAndUp(DateTime.UtcNow))
                analyst.Process(frame, null, null);
            analyst.Deactivate();

            Assert.Equal(1, inCount);
            Assert.Equal(1, outCount);
            Assert.True(fpsReports > 0);
            Assert.Empty(events);
            Assert.Null(analyst.GetMotionDetector());
        }
    }
}
