using System;
using System.Collections.Generic;
using System.Drawing;
using Gardalor.Analysis;
using HeatMaps.Logic;
using Xunit;

namespace Backend.Tests.HeatMaps030
{
    /// <summary>The heat-map analyst's accumulation of motion maps: the live (fading) picture and the dump of hit counts.</summary>
    public class HeatMapAccumulatorTests
    {
        private static readonly DateTime Start = DateTime.UtcNow.AddSeconds(5);

        /// <summary>A 4x2 map with motion in the listed pixels (row, column).</summary>
        private static MotionMap Map(params int[][] moving)
        {
            var map = new short[2, 4];
            foreach (var p in moving)
                map[p[0], p[1]] = 1;
            return new MotionMap(map, new List<MotionObject>());
        }

        private static void Feed(HeatMapAccumulator accumulator, ref DateTime time, int frames, MotionMap map)
        {
            for (var i = 0; i < frames; i++)
            {
                time += TimeSpan.FromMilliseconds(100);
                Assert.True(accumulator.TryAccumulateSample(time));
                accumulator.Accumulate(map);
            }
        }

        [Fact]
        public void Steady_motion_shows_hot_where_it_moves_and_nothing_where_it_does_not()
        {
            var accumulator = new HeatMapAccumulator();
            var time = Start;
            var map = new short[16, 32];
            for (var row = 0; row < 16; row++)
                for (var column = 0; column < 16; column++)
                    map[row, column] = 1;
            Feed(accumulator, ref time, 150, new MotionMap(map, new List<MotionObject>()));
            using (var jpeg = accumulator.RenderJpeg())
            using (var picture = new Bitmap(jpeg))
            {
                Assert.Equal(new Size(32, 16), picture.Size);
                var hot = picture.GetPixel(4, 8);
                var still = picture.GetPixel(28, 8);
                Assert.True(hot.R > 100 && hot.R > hot.B + 50, "hot pixel " + hot);
                Assert.True(still.R + still.G + still.B < 40, "still pixel " + still);
            }
        }

        [Fact]
        public void Frames_closer_than_a_25th_of_a_second_are_skipped_and_shows_follow_the_decay_time()
        {
            var accumulator = new HeatMapAccumulator();
            Assert.True(accumulator.TryAccumulateSample(Start));
            Assert.False(accumulator.TryAccumulateSample(Start.AddMilliseconds(30)));
            Assert.True(accumulator.TryAccumulateSample(Start.AddMilliseconds(50)));

            // Ten seconds by default: an image each 0.1 s; five minutes: each 3 s.
            Assert.True(accumulator.IsShowDue(Start.AddMilliseconds(150)));
            Assert.True(accumulator.IsShowDue(Start.AddMilliseconds(300)));
            accumulator.SetDecayTime(HeatMapDecayTime.FiveMinutes);
            Assert.False(accumulator.IsShowDue(Start.AddSeconds(2)));
            Assert.True(accumulator.IsShowDue(Start.AddSeconds(3.5)));
            Assert.False(accumulator.IsShowDue(Start.AddSeconds(5)));
        }

        [Fact]
        public void The_dump_scales_hit_counts_to_the_busiest_pixel_and_starts_anew_after_export()
        {
            var accumulator = new HeatMapAccumulator();
            var time = Start;
            Assert.False(accumulator.ReadyForDbDump(time));
            Feed(accumulator, ref time, 5, Map(new[] { 0, 0 }, new[] { 1, 1 }));
            Feed(accumulator, ref time, 5, Map(new[] { 0, 0 }));
            // A map of another size is left out of the sums.
            time += TimeSpan.FromMilliseconds(100);
            accumulator.TryAccumulateSample(time);
            accumulator.Accumulate(new MotionMap(new short[3, 3] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } }, new List<MotionObject>()));

            var dump = accumulator.ExportActivity(time);
            Assert.Equal(4, dump.Width);
            Assert.Equal(2, dump.Height);
            Assert.Equal(255, dump.Field[0]);
            Assert.Equal(127, dump.Field[5]);
            Assert.Equal(0, dump.Field[1]);
            Assert.Equal(255, dump.Period);

            Feed(accumulator, ref time, 2, Map(new[] { 1, 1 }));
            dump = accumulator.ExportActivity(time);
            Assert.Equal(0, dump.Field[0]);
            Assert.Equal(255, dump.Field[5]);
            Assert.False(accumulator.ReadyForDbDump(time.AddMinutes(4)));
            Assert.True(accumulator.ReadyForDbDump(time.AddMinutes(6)));

            // A period without motion: the counts are scaled as if the busiest pixel had one hit.
            Feed(accumulator, ref time, 2, Map());
            dump = accumulator.ExportActivity(time);
            Assert.Equal(0, dump.Field[5]);
            Assert.Equal(510, dump.Period);
        }
    }
}
