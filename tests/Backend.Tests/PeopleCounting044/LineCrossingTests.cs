using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Analysis.Bricks.TrackerPluginNS;
using Gardalor;
using Gardalor.Analysis.BasicClasses;
using Gardalor.Analysis.TrackerNS;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.PeopleCounting044
{
    public class LineCrossingTests
    {
        private const int Width = 160, Height = 120;

        /// <summary>Grey frames with textured boxes (people) at the given places.</summary>
        internal static ImageData Frame(DateTime time, params System.Drawing.Rectangle[] people)
        {
            var frame = new ImageData(Width, Height, time, 24, 0);
            for (int i = 0; i < frame.Data.Length; i++)
                frame.Data[i] = 128;
            foreach (var p in people)
            {
                for (int y = Math.Max(0, p.Top); y < Math.Min(Height, p.Bottom); y++)
                    for (int x = Math.Max(0, p.Left); x < Math.Min(Width, p.Right); x++)
                    {
                        // The texture moves with the box: it depends on the place inside it.
                        int u = x - p.Left, v = y - p.Top, value = (u * 37 + v * 91 + (u * v) % 23) * 53 % 256;
                        for (int c = 0; c < 3; c++)
                            frame.Data[y * frame.Stride + x * 3 + c] = (byte)((value + c * 40) % 256);
                    }
            }
            return frame;
        }

        internal static ChannelSettings Settings(bool firstDirectionEnter = true)
        {
            var alert = new AlertSettings(AlertType.PeopleCounting)
            {
                ObjWidth_PC = 0.25,
                ObjHeight_PC = 0.25,
                IsFirstDirectionEnter_PeopleCounting = firstDirectionEnter
            };
            alert.Points.Add(new Point(0, 0.5));
            alert.Points.Add(new Point(1, 0.5));
            return new ChannelSettings { Alerts = new List<AlertSettings> { alert } };
        }

        /// <summary>Frames of one person box (40 x 30 pixels) walking down (step > 0) or up across the middle of the frame.</summary>
        internal static IEnumerable<ImageData> Walk(int step, DateTime start, int left = 60)
        {
            int from = step > 0 ? 10 : Height - 40, to = step > 0 ? Height - 40 : 10;
            int frames = Math.Abs(to - from) / Math.Abs(step);
            for (int i = 0; i <= frames; i++)
                yield return Frame(start.AddMilliseconds(100 * i), new System.Drawing.Rectangle(left, from + i * step, 40, 30));
        }

        private static long[] Count(PeopleCountingTracker tracker, IEnumerable<ImageData> frames)
        {
            var events = new List<RawEvent>();
            tracker.GenerateEvent += (e, alarm) => events.Add(e);
            foreach (var frame in frames)
                tracker.ProcessImage(frame, null);
            var crossings = events.OfType<PeopleCountingEventRealTimeEvent>().ToList();
            return new[] { crossings.Sum(e => e.InCount), crossings.Sum(e => e.OutCount) };
        }

        [Fact]
        public void A_person_walking_down_across_the_line_enters_and_walking_up_leaves()
        {
            var data = new CountingDataProcessor(Guid.NewGuid(), Settings(), null);

            Assert.Equal(new long[] { 1, 0 }, Count(new PeopleCountingTracker(Settings(), data, false), Walk(4, DateTime.UtcNow)));
            Assert.Equal(new long[] { 0, 1 }, Count(new PeopleCountingTracker(Settings(), data, false), Walk(-4, DateTime.UtcNow)));
        }

        [Fact]
        public void The_first_direction_is_leaving_when_the_alert_says_so()
        {
            var settings = Settings(firstDirectionEnter: false);
            var data = new CountingDataProcessor(Guid.NewGuid(), settings, null);

            Assert.Equal(new long[] { 0, 1 }, Count(new PeopleCountingTracker(settings, data, false), Walk(4, DateTime.UtcNow)));
        }

        [Fact]
        public void A_person_walking_beside_the_line_or_standing_on_it_is_not_counted()
        {
            var settings = Settings();
            // The line spans only the left third of the frame; the person walks down the right side.
            settings.Alerts[0].Points[1] = new Point(0.33, 0.5);
            var data = new CountingDataProcessor(Guid.NewGuid(), settings, null);
            Assert.Equal(new long[] { 0, 0 }, Count(new PeopleCountingTracker(settings, data, false), Walk(4, DateTime.UtcNow, left: 110)));

            var standing = Enumerable.Range(0, 20).Select(i => Frame(DateTime.UtcNow, new System.Drawing.Rectangle(60, 45, 40, 30)));
            Assert.Equal(new long[] { 0, 0 }, Count(new PeopleCountingTracker(Settings(), data, false), standing));
        }

        [Fact]
        public void Totals_go_on_from_those_kept_in_the_archive()
        {
            var channel = Guid.NewGuid();
            var archive = new ArchiveFake();
            archive.Add(channel, new PeopleCountingEvent { AlertID = channel, InCount = 10, OutCount = 4, EventTime = DateTime.UtcNow.AddHours(-1) });
            var tracker = new PeopleCountingTracker(Settings(), new CountingDataProcessor(channel, Settings(), archive.Reader), false);
            var sent = new List<CounterNode>();
            Action<IReadOnlyList<CounterNode>> onSent = nodes => { lock (sent) sent.AddRange(nodes.Where(n => n.Channel == channel)); };
            ArchiveHost.Statistics.Sent += onSent;
            try
            {
                foreach (var frame in Walk(4, DateTime.UtcNow))
                    tracker.ProcessImage(frame, null);
                tracker.Dispose();
            }
            finally
            {
                ArchiveHost.Statistics.Sent -= onSent;
            }

            var last = sent.Last();
            Assert.Equal(11, last.In);
            Assert.Equal(4, last.Out);
        }
    }
}
