using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ActivityMonitoring.Common;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using OfficeOpenXml;
using Xunit;

namespace Backend.Tests.Plugins15
{
    /// <summary>
    /// Activity monitoring: the analyst of 019 as the server creates it from the plug-in's
    /// registration, and the report of 015 built from the events it saved.
    /// </summary>
    public class ActivityMonitoringTests
    {
        private static readonly DateTime T0 = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        private static MonitoringZone LeftHalf(TimeSpan inactive)
        {
            var zone = new MonitoringZone { Name = "left", InactiveTime = inactive };
            for (int y = 0; y < zone.Map.GetLength(0); y++)
                for (int x = zone.Map.GetLength(1) / 2; x < zone.Map.GetLength(1); x++)
                    zone.Map[y, x] = 0;
            return zone;
        }

        private static MotionMap Motion(int x, int y)
        {
            var map = new short[60, 80];
            if (x >= 0)
                map[y, x] = 1;
            return new MotionMap(map, new List<MotionObject>());
        }

        private static VideoAnalyst CreateAnalyst(MonitoringZone zone, List<Tuple<RawEvent, bool>> events)
        {
            var host = new TestPluginHost();
            new ActivityMonitoringPlugin().Initialize(host);
            var analyst = (VideoAnalyst)Activator.CreateInstance(host.Of("Analyst").Single());
            analyst.GenerateEvent = (e, alarm) => events.Add(Tuple.Create(e, alarm));
            var settings = new ActivityMonitoringSettings();
            settings.MonitoringZones.Add(zone);
            var environment = new PluginEnvironment { pluginSettings = new PluginSettings { channelSpecificSettings = settings } };
            analyst.Initialize(Guid.NewGuid(), null, environment);
            return analyst;
        }

        private static ImageData Frame(DateTime time)
        {
            return new ImageData(80, 60, time, 24, 0);
        }

        [Fact]
        public void MotionInAZoneMakesItActiveAndSilenceLongerThanItsTimeRaisesTheAlarm()
        {
            var events = new List<Tuple<RawEvent, bool>>();
            var zone = LeftHalf(TimeSpan.FromSeconds(10));
            var analyst = CreateAnalyst(zone, events);

            analyst.Process(Frame(T0), Motion(10, 30), null);
            // The first frame sends the overlay state and the report state at once.
            Assert.Single(events.Select(e => e.Item1).OfType<ActivityMonitoringVisualisatorEvent>());
            var report = events.Select(e => e.Item1).OfType<ActivityMonitoringReportEvent>().Single();
            Assert.Equal(zone.Id, report.ZoneId);
            var active = events.Single(e => e.Item1 is ActivityMonitoringActiveEvent);
            Assert.False(active.Item2);
            Assert.Equal(0.5, ((ActivityMonitoringActiveEvent)active.Item1).Width, 3);

            events.Clear();
            analyst.Process(Frame(T0.AddSeconds(5)), Motion(-1, 0), null);
            Assert.Empty(events);

            analyst.Process(Frame(T0.AddSeconds(11)), Motion(-1, 0), null);
            var inactive = events.Single(e => e.Item1 is ActivityMonitoringInactiveEvent);
            Assert.True(inactive.Item2);

            // Staying inactive raises nothing more; motion outside the zone changes nothing.
            events.Clear();
            analyst.Process(Frame(T0.AddSeconds(20)), Motion(70, 30), null);
            Assert.Empty(events);
        }

        [Fact]
        public void AZoneWithoutMotionCountsItsInactiveTimeFromTheFirstFrame()
        {
            var events = new List<Tuple<RawEvent, bool>>();
            var analyst = CreateAnalyst(LeftHalf(TimeSpan.FromSeconds(10)), events);

            analyst.Process(Frame(T0), Motion(-1, 0), null);
            analyst.Process(Frame(T0.AddSeconds(9)), Motion(-1, 0), null);
            Assert.DoesNotContain(events, e => e.Item1 is ActivityMonitoringInactiveEvent || e.Item1 is ActivityMonitoringActiveEvent);
            Assert.Equal((int)Activity.NotActive, events.Select(e => e.Item1).OfType<ActivityMonitoringReportEvent>().Single().ZoneActivity);

            analyst.Process(Frame(T0.AddSeconds(11)), Motion(-1, 0), null);
            Assert.True(events.Single(e => e.Item1 is ActivityMonitoringInactiveEvent).Item2);
        }

        [Fact]
        public void NoMapYetMeansNoEvents()
        {
            var events = new List<Tuple<RawEvent, bool>>();
            var analyst = CreateAnalyst(LeftHalf(TimeSpan.FromSeconds(10)), events);
            analyst.Process(Frame(T0), null, null);
            Assert.Empty(events);
        }

        private sealed class ArchiveEvent : IArchiveEvent
        {
            public ArchiveEvent(RawEvent e) { RawEvent = e; }
            public EventCategories EventCategory { get { return default(EventCategories); } }
            public Guid ChannelId { get { return Guid.Empty; } }
            public RawEvent RawEvent { get; private set; }
            public int Compare(object x, object y) { return 0; }
            public int CompareTo(object obj) { return 0; }
        }

        /// <summary>Saved report events, served from the given start time on.</summary>
        private sealed class Archive : IArchiveEventsReader
        {
            public readonly List<RawEvent> Saved = new List<RawEvent>();
            public readonly List<SpecialEventsSearchParams> Queries = new List<SpecialEventsSearchParams>();

            public FindSpecialEventsResult FindSpecialEvents(SpecialEventsSearchParams p)
            {
                Queries.Add(p);
                return new FindSpecialEventsResult
                {
                    Events = Saved.Where(e => e.EventTime >= p.StartTime && e.EventTime <= p.FinishTime).Take(p.Limit)
                        .Select(e => (IArchiveEvent)new ArchiveEvent(e)).ToArray()
                };
            }

            public List<EventTypeInfo> GetEventTypes(bool? onlyUnifiedLogEvents, bool isOnlyWithGuiName) { throw new NotSupportedException(); }
            public List<RawChannelInfo> GetChannels(Guid? filteredPlugin) { throw new NotSupportedException(); }
            public bool FindVideoFrameNearest(Guid srcId, DateTime time, out int width, out int height, out int stride, out int format, out byte[] bytes, out DateTime? frameTime, ArchiveFrameSearchDirection dir) { throw new NotSupportedException(); }
            public Task<FindUnifiedLogEventsResult> FindUnifiedLogEventsAsync(UnifiedLogEventsSearchParams searchParams) { throw new NotSupportedException(); }
            public void Dispose() { }
        }

        private sealed class Context : GUISDK.Reports.IReportBuildingContext
        {
            public void ThrowIfCancellationRequested() { }
            public void InvokeUiSync(Action action) { action(); }
        }

        [Fact]
        public void ReportJoinsActiveMarksIntoIntervalsAndExportsThemToExcel()
        {
            var zoneId = Guid.NewGuid();
            var archive = new Archive();
            Activity[] states = { Activity.NotActive, Activity.Active, Activity.Active, Activity.NotActive, Activity.WaitingForInactivity, Activity.Active };
            for (int i = 0; i < states.Length; i++)
                archive.Saved.Add(new ActivityMonitoringReportEvent(zoneId, states[i]) { EventTime = T0.AddMinutes(i) });
            // An event of a zone that the report does not show is passed over.
            archive.Saved.Add(new ActivityMonitoringReportEvent(Guid.NewGuid(), Activity.Active) { EventTime = T0.AddMinutes(2) });

            var state = new ActivityReportState { DateTimeFrom = T0, DateTimeTo = T0.AddHours(1) };
            state.Devices.Add(Guid.NewGuid());
            state.Zones.Add(new ReportZone { Id = zoneId, Name = "Till" });
            var data = ActivityReportBuilder.BuildGraphHandler(state, archive, new Context());

            var intervals = data.Zones[zoneId].Intervals;
            Assert.Equal(2, intervals.Count);
            Assert.Equal(T0.AddMinutes(1).ToLocalTime(), intervals[0].Start);
            Assert.Equal(T0.AddMinutes(3).ToLocalTime(), intervals[0].End);
            Assert.Equal(DateTime.MaxValue, intervals[1].End);
            // 2 minutes closed, plus the open interval up to the end of the range (55 minutes).
            Assert.Equal(TimeSpan.FromMinutes(57), data.GetActivityTime(zoneId, state.DateTimeFrom.ToLocalTime(), state.DateTimeTo.ToLocalTime()));

            var path = Path.Combine(Path.GetTempPath(), "activity-" + Guid.NewGuid() + ".xlsx");
            try
            {
                new ActivityReportExporter(data).SaveReportToXls(path);
                using (var package = new ExcelPackage(new FileInfo(path)))
                {
                    var sheet = package.Workbook.Worksheets.Single();
                    Assert.Equal("Till", sheet.Cells[2, 1].Value);
                    Assert.Equal("-", sheet.Cells[5, 2].Value);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AReportWithoutIntervalsKeepsItsTitleAndZoneNamesAboveTheTotals()
        {
            var state = new ActivityReportState { DateTimeFrom = T0, DateTimeTo = T0.AddHours(1) };
            state.Devices.Add(Guid.NewGuid());
            state.Zones.Add(new ReportZone { Id = Guid.NewGuid(), Name = "Till" });
            var data = ActivityReportBuilder.BuildGraphHandler(state, new Archive(), new Context());

            var path = Path.Combine(Path.GetTempPath(), "activity-" + Guid.NewGuid() + ".xlsx");
            try
            {
                new ActivityReportExporter(data).SaveReportToXls(path);
                using (var package = new ExcelPackage(new FileInfo(path)))
                {
                    var sheet = package.Workbook.Worksheets.Single();
                    Assert.Equal("Till", sheet.Cells[2, 1].Value);
                    Assert.Equal(Localization.Strings.Plugins.ActivityMonitoring.XLSRepTotal, sheet.Cells[4, 1].Value);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ReportPagesThroughTheArchiveAThousandEventsAtATime()
        {
            var zoneId = Guid.NewGuid();
            var archive = new Archive();
            for (int i = 0; i < 1500; i++)
                archive.Saved.Add(new ActivityMonitoringReportEvent(zoneId, i % 2 == 0 ? Activity.Active : Activity.NotActive) { EventTime = T0.AddSeconds(i) });
            var state = new ActivityReportState { DateTimeFrom = T0, DateTimeTo = T0.AddHours(1) };
            state.Devices.Add(Guid.NewGuid());
            state.Zones.Add(new ReportZone { Id = zoneId, Name = "Till" });

            var data = ActivityReportBuilder.BuildGraphHandler(state, archive, new Context());

            Assert.Equal(2, archive.Queries.Count);
            Assert.Equal(T0.AddSeconds(999), archive.Queries[1].StartTime);
            Assert.Equal(750, data.Zones[zoneId].Intervals.Count);
        }
    }
}
