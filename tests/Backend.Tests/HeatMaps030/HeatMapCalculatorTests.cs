using System;
using System.Collections.Generic;
using Backend.Tests.PeopleCounting044;
using Gardalor.Analysis;
using GUISDK.Reports;
using HeatMaps.Logic;
using Xunit;

namespace Backend.Tests.HeatMaps030
{
    /// <summary>
    /// The report's heat-map calculation: the analyst's dumps (HeatMapAccumulator.ExportActivity, raised as
    /// HeatMapDbDumpEvent) read back from the archive of events and averaged per channel.
    /// </summary>
    public class HeatMapCalculatorTests
    {
        private static readonly Guid Hall = Guid.NewGuid();
        private static readonly Guid Door = Guid.NewGuid();
        private static readonly DateTime Day = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>A dump of a 2x1 map where the first pixel moves in `left` of 10 frames and the second in `right`.</summary>
        private static HeatMapDbDumpEvent Dump(int left, int right, int minutes)
        {
            var accumulator = new HeatMapAccumulator();
            var time = DateTime.UtcNow.AddSeconds(5);
            for (var i = 0; i < 10; i++)
            {
                time += TimeSpan.FromMilliseconds(100);
                accumulator.TryAccumulateSample(time);
                accumulator.Accumulate(new MotionMap(new short[,] { { (short)(i < left ? 1 : 0), (short)(i < right ? 1 : 0) } },
                    new List<MotionObject>()));
            }
            return new HeatMapDbDumpEvent(accumulator.ExportActivity(time)) { EventTime = Day.AddMinutes(minutes) };
        }

        private static HeatMapParameters Query() =>
            new HeatMapParameters { FromTime = Day, ToTime = Day.AddDays(1), FromHour = 0, ToHour = 24, ChannelIds = new List<Guid> { Hall, Door } };

        private static MotionActivity<double> Activity(HeatMapCalculator calculator, Guid channel)
        {
            var query = Query();
            query.ChannelId = channel;
            return calculator.GetMotionActivityByQuery(query);
        }

        [Fact]
        public void Dumps_of_the_analyst_average_to_the_share_of_frames_with_motion_scaled_by_the_busiest_channel()
        {
            var archive = new ArchiveFake();
            archive.Add(Hall, Dump(10, 5, 5));
            archive.Add(Hall, Dump(10, 0, 10));
            archive.Add(Door, Dump(4, 2, 5));
            // Outside the report's days.
            archive.Add(Door, Dump(10, 10, -5));

            var calculator = new HeatMapCalculator(archive.Reader, Query(), NormMode.Coord);

            var hall = Activity(calculator, Hall);
            Assert.Equal(2, hall.Period);
            Assert.Equal(1.0, hall.Field[0], 2);
            Assert.Equal(0.25, hall.Field[1], 2);
            var door = Activity(calculator, Door);
            Assert.Equal(1, door.Period);
            Assert.Equal(0.2, door.Field[0], 2);
            Assert.Equal(0.1, door.Field[1], 2);

            calculator = new HeatMapCalculator(archive.Reader, Query(), NormMode.Time);
            Assert.Equal(1.0, Activity(calculator, Hall).Field[0], 2);
            Assert.Equal(0.25, Activity(calculator, Hall).Field[1], 2);
            Assert.Equal(0.4, Activity(calculator, Door).Field[0], 2);
        }

        [Fact]
        public void A_channel_without_dumps_has_no_map_and_a_dump_without_its_period_fails_the_time_report()
        {
            var archive = new ArchiveFake();
            archive.Add(Hall, Dump(10, 5, 5));
            var calculator = new HeatMapCalculator(archive.Reader, Query(), NormMode.Coord);
            Assert.Null(Activity(calculator, Door));
            Assert.Equal(new Dictionary<Guid, bool> { { Hall, true }, { Door, false } }, calculator.GetChannelAvailability());

            var withoutPeriod = Dump(3, 3, 20);
            withoutPeriod.Comment = null;
            archive.Add(Hall, withoutPeriod);
            Assert.Throws<ReportBuildingException>(() => new HeatMapCalculator(archive.Reader, Query(), NormMode.Time));
            Assert.Equal(2, Activity(new HeatMapCalculator(archive.Reader, Query(), NormMode.Coord), Hall).Period);
        }
    }
}
