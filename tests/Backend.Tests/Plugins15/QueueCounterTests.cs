extern alias queue042;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using Backend.Tests.Analysts14;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Plugins15
{
    using QueueCounter.Common;
    using QueueCounter.Common.Events;
    using DetectionPostProcessor = queue042::DetectionPostProcessor;
    using ImageMasker = queue042::ImageMasker;
    using QueueCounter2 = queue042::QueueCounter2;

    /// <summary>
    /// The queue counter of 042: its analyst as a host drives it, the TensorFlow person detector on a model in the
    /// stand-in's format, and the counting rules.
    /// </summary>
    public class QueueCounterTests
    {
        private static readonly DateTime Start = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// A model in the stand-in's format over the 416x416 input: one cell, one anchor, one class. The objectness
        /// logit is 100 * (mean of the input) - 4, the x logit 20 * (mean of the right half - mean of the left half);
        /// the box is 0.2 x 0.4 of the input.
        /// </summary>
        private static byte[] BrightnessModel()
        {
            const int size = 416, inputs = size * size * 3;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var name = Encoding.UTF8.GetBytes("output_node0");
            writer.Write(Encoding.ASCII.GetBytes("TFSR"));
            writer.Write(name.Length);
            writer.Write(name);
            writer.Write(4);
            foreach (var d in new[] { 1, 1, 1, 6 })
                writer.Write(d);
            writer.Write(inputs);
            writer.Write(6);
            for (int o = 0; o < 6; o++)
                for (int i = 0; i < inputs; i++)
                {
                    bool right = i / 3 % size >= size / 2;
                    writer.Write(o == 4 ? 100f / inputs : o == 0 ? (right ? 40f : -40f) / inputs : 0f);
                }
            foreach (var bias in new[] { 0f, 0f, (float)Math.Log(0.2 / 1.19), (float)Math.Log(0.4 / 1.12), -4f, 0f })
                writer.Write(bias);
            return stream.ToArray();
        }

        [Fact]
        public void The_detector_finds_a_person_where_the_frame_is_bright()
        {
            var zone = new PolygonMaskRegion(Guid.NewGuid(), "till", new[] { new Point(0, 0), new Point(1, 0), new Point(1, 1), new Point(0, 1) }, 0.5f, 3, SmoothingMode.None, true);
            using (var detector = new QueueCounter2(BrightnessModel()))
            {
                Assert.False(detector.HasGpuDevice);
                foreach (var left in new[] { 40, 440 })
                {
                    var frame = Frames.Gray(640, 360, (x, y) => (byte)(x >= left && x < left + 160 && y >= 100 && y < 260 ? 255 : 0));
                    var crop = new ChannelFrame("cam", zone.Id, ImageMasker.CropToRegion(frame, zone), zone.Sensitivity);
                    var found = detector.Detect(crop, 0.4f).Select(d => DetectionPostProcessor.MapBoxToFrame(d, crop)).ToList();

                    var person = Assert.Single(found);
                    Assert.Equal(left > 320, person.X + person.Width / 2 > 0.5);
                    Assert.InRange(person.Height, 0.7, 0.72);    // 0.4 of the 416x416 input is 0.71 of a frame scaled to 416x234 in it
                }
                var dark = Frames.Gray(640, 360, (x, y) => 0);
                Assert.Empty(detector.Detect(new ChannelFrame("cam", zone.Id, ImageMasker.CropToRegion(dark, zone), zone.Sensitivity), 0.4f));
            }
        }

        [Fact]
        public void A_zone_is_cropped_to_its_box_and_blackened_outside_its_outline()
        {
            // A triangle over the right half of the frame: its box is x 0.5..1, y 0..1.
            var zone = new PolygonMaskRegion(Guid.NewGuid(), "z", new[] { new Point(0.5, 0), new Point(1, 1), new Point(0.5, 1) }, 0.5f, 3, SmoothingMode.None, false);
            var crop = ImageMasker.CropToRegion(Frames.Gray(40, 20, (x, y) => 200), zone);

            Assert.Equal(20, crop.Width);
            Assert.Equal(20, crop.Height);
            Assert.Equal(200, crop.Data[18 * crop.Stride + 2 * 3]);    // inside, near the bottom left
            Assert.Equal(0, crop.Data[2 * crop.Stride + 18 * 3]);      // outside, top right
        }

        [Fact]
        public void Overlapping_boxes_of_a_class_keep_only_the_best()
        {
            var boxes = new List<Detection>
            {
                new Detection(0.1f, 0.1f, 0.2f, 0.4f, new[] { 0.6f }),
                new Detection(0.12f, 0.1f, 0.2f, 0.4f, new[] { 0.9f }),
                new Detection(0.6f, 0.1f, 0.2f, 0.4f, new[] { 0.5f })
            };

            var kept = DetectionPostProcessor.RemoveBoxesBelowScore(DetectionPostProcessor.ApplyClassWiseNms(boxes, 0.4f), 0.1f);

            Assert.Equal(new[] { 0.12f, 0.6f }, kept.Select(b => b.X).ToArray());
        }

        /// <summary>The results of the engine as the analyst gets them, for its one zone.</summary>
        private static void Raise(VideoAnalyst analyst, Guid zone, int people, double seconds)
        {
            var boxes = Enumerable.Range(0, people).Select(i => new Detection(0.1f * i, 0, 0.1f, 0.3f, new[] { 0.9f })).ToList();
            typeof(queue042::QueueCounterAnalyst).GetMethod("OnFrameProcessed", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(analyst, new object[] { new FrameResult(zone, boxes, Start.AddSeconds(seconds)) });
        }

        private static VideoAnalyst AnalystWithZone(AnalystHost host, QueueDetectionZone zone)
        {
            var analyst = host.CreateAnalyst();
            // No model can be read here: the zone is given to the analyst as Initialize does once its engine runs.
            var type = typeof(queue042::QueueCounterAnalyst);
            ((List<QueueDetectionZone>)type.GetField("_detectionZones", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(analyst)).Add(zone);
            ((List<PolygonMaskRegion>)type.GetField("_maskRegions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(analyst))
                .Add(new PolygonMaskRegion(zone.Id, zone.Name, zone.Contour.Points, zone.Sensitivity, zone.MaxAllowedCount, zone.SmoothingMode, zone.ShouldAlertOnMaxCount));
            return analyst;
        }

        [Fact]
        public void Counts_are_told_every_ten_seconds_and_an_overfull_queue_alarms_every_two_minutes()
        {
            var host = new AnalystHost();
            host.Load("042_part");
            var zone = new QueueDetectionZone { Name = "till", MaxAllowedCount = 3, ShouldAlertOnMaxCount = true };
            var analyst = AnalystWithZone(host, zone);

            Raise(analyst, zone.Id, 2, 0);
            Raise(analyst, zone.Id, 4, 5);      // over the limit: alarm; the count waits
            Raise(analyst, zone.Id, 3, 11);     // at the limit: no alarm
            Raise(analyst, zone.Id, 5, 60);     // alarm within two minutes: none
            Raise(analyst, zone.Id, 5, 126);
            Raise(analyst, Guid.NewGuid(), 9, 200);    // another analyst's zone

            Assert.Equal(new[] { "0:2;", "0:3;", "0:5;", "0:5;" }, host.RaisedOf<QueueCountEvent>().Select(e => e.Comment));
            var alarms = host.Raised.Where(r => r.Item1 is QueueCountAlertEvent).ToList();
            Assert.Equal(new[] { Start.AddSeconds(5), Start.AddSeconds(126) }, alarms.Select(a => a.Item1.EventTime));
            Assert.True(alarms.All(a => a.Item2 && ((QueueCountAlertEvent)a.Item1).ZoneName == "till"));
            Assert.Equal(5, host.RaisedOf<VisualizationEvent>().Count);
        }

        [Fact]
        public void A_smoothed_zone_shows_the_rounded_mean_of_its_interval()
        {
            var host = new AnalystHost();
            host.Load("042_part");
            var zone = new QueueDetectionZone { Name = "till", SmoothingMode = SmoothingMode.TenSeconds };
            var analyst = AnalystWithZone(host, zone);

            foreach (var (people, seconds) in new[] { (3, 0), (4, 4), (4, 8), (0, 20) })
                Raise(analyst, zone.Id, people, seconds);

            // 3, 4, 4 -> 3.67 -> 4; at 20 s the earlier counts have left the interval.
            Assert.Equal(new[] { 3, 4, 4, 0 }, host.RaisedOf<VisualizationEvent>().Select(e => e.Zone.CurrentCount));
        }
    }
}
