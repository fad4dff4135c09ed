extern alias HardHat;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Gardalor;
using Gardalor.Analysis;
using HardHatDetection.Common;
using HardHatDetection.Common.Events;
using Xunit;
using ClassifierModel = HardHat::ClassifierModel;
using DetectionPipeline = HardHat::DetectionPipeline;
using DetectionRegion = HardHat::DetectionRegion;
using DetectionSample = HardHat::DetectionSample;
using DetectivalneNixer = HardHat::DetectivalneNixer;
using Extents = HardHat::Extents;
using HardHatDetectionAnalyst = HardHat::HardHatDetection.Server.HardHatDetectionAnalyst;
using HardHatDetector2 = HardHat::HardHatDetector2;
using HelmetAlertMarker = HardHat::HelmetAlertMarker;
using IClassifierSource = HardHat::IClassifierSource;
using ImageCropper = HardHat::ImageCropper;
using StageParameters = HardHat::StageParameters;
using TrackedRegion = HardHat::TrackedRegion;

namespace Backend.Tests.Analysts14
{
    public class HardHatTests
    {
        /// <summary>
        /// Models in the TensorFlow stand-in's dense-layer format. The head model (stage0_1, 24x24) answers a box
        /// (x 0.1..0.9, y 0..0.6 of its input) and a logit of how yellow the top 40 % of its input is; the hard-hat
        /// stage (16x16) scores how yellow the top half of the head is.
        /// </summary>
        private sealed class Models : IClassifierSource
        {
            public IReadOnlyList<ClassifierModel> LoadClassifiers()
            {
                return new[]
                {
                    new ClassifierModel(new StageParameters(0.5, 0.5, new Size(24, 24), false), new[] { Yellowness(24, 10, 10, new[] { 0.1f, 0f, 0.9f, 0.6f }) }, "stage0_1"),
                    new ClassifierModel(new StageParameters(0.3, 0.5, new Size(16, 16), false), new[] { Yellowness(16, 8, 1, new float[0]) }, "stage1_1")
                };
            }

            /// <summary>Outputs: the constant box values, then scale * (mean of R + G - 2B over the top rows - 0.9).</summary>
            internal static byte[] Yellowness(int size, int rows, float scale, float[] box)
            {
                int inputs = size * size * 3, outputs = box.Length + 1;
                var stream = new MemoryStream();
                var writer = new BinaryWriter(stream);
                var name = Encoding.UTF8.GetBytes("output_node0");
                writer.Write(Encoding.ASCII.GetBytes("TFSD"));
                writer.Write(name.Length);
                writer.Write(name);
                writer.Write(inputs);
                writer.Write(outputs);
                for (int o = 0; o < outputs; o++)
                    for (int i = 0; i < inputs; i++)
                    {
                        // The input is [1, H, W, 3] in R, G, B order, 0..1.
                        bool top = i / (size * 3) < rows;
                        float weight = o < box.Length || !top ? 0 : (i % 3 == 2 ? -2f : 1f) * scale / (rows * size);
                        writer.Write(weight);
                    }
                foreach (var b in box)
                    writer.Write(b);
                writer.Write(-0.9f * scale);
                return stream.ToArray();
            }
        }

        private static readonly DateTime Start = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 640x480 grey; a person at x 280..360, y 150..450: a yellow hard hat (or dark hair) down to y 185, the face
        /// to 210, a blue shirt below.
        /// </summary>
        private static ImageData Person(bool hardHat, int frame)
        {
            var image = Frames.Make(640, 480, (x, y) =>
            {
                if (x < 280 || x >= 360 || y < 150 || y >= 450)
                    return (100, 100, 100);
                if (y < 185)
                    return hardHat ? ((byte)30, (byte)200, (byte)230) : ((byte)30, (byte)40, (byte)60);
                return y < 210 ? ((byte)120, (byte)150, (byte)200) : ((byte)160, (byte)60, (byte)30);
            });
            image.Timestamp = Start.AddSeconds(0.2 * frame);
            return image;
        }

        private static readonly MotionMap PersonMoving = Frames.Motion(64, 48, new Rectangle(28, 15, 8, 30));

        private static HardHatDetector2 Detector()
        {
            var settings = ChannelSpecificSettings.GetDefaultSettings();
            var detector = new HardHatDetector2();
            detector.Configure(new Extents(settings.MinObjectSize.Height, settings.MaxObjectSize.Height, settings.MinObjectSize.Y, settings.MaxObjectSize.Y),
                new ImageCropper(new TestToolSet()), settings.Zone.Map, new Models());
            return detector;
        }

        [Fact]
        public void A_moving_person_is_found_and_told_with_or_without_a_hard_hat()
        {
            using (var detector = Detector())
            {
                Assert.True(detector.IsReady);
                var withHat = Assert.Single(detector.DetectHardHats(Person(true, 0), PersonMoving));
                Assert.Equal(DetectionResultType.HumanInHardHat, withHat.ResultType);
                Assert.Equal(new System.Windows.Rect(0.4375, 0.3125, 0.125, 0.625), withHat.TrackedRegion.Bounds);
                var without = Assert.Single(detector.DetectHardHats(Person(false, 1), PersonMoving));
                Assert.Equal(DetectionResultType.HumanWithoutHardHat, without.ResultType);
                // Motion of a height outside the settings' range (here a fifth of the minimum) is not searched.
                Assert.Empty(detector.DetectHardHats(Person(false, 2), Frames.Motion(64, 48, new Rectangle(28, 15, 8, 2))));
            }
        }

        [Fact]
        public void A_later_stage_that_rejects_makes_the_cascade_reject()
        {
            var parameters = new StageParameters(0.5, 0.5, new Size(2, 2), false);
            using (var pipeline = new DetectionPipeline())
            {
                // On a yellow image the first stage scores 11 (accepts) and the second -11 (rejects).
                pipeline.Configure(new[] { new ClassifierModel(parameters, new[] { Models.Yellowness(2, 2, 10, new float[0]) }, "a"),
                    new ClassifierModel(parameters, new[] { Models.Yellowness(2, 2, -10, new float[0]) }, "b") });
                var level = pipeline.Evaluate(Frames.Make(2, 2, (x, y) => ((byte)0, (byte)255, (byte)255)));
                Assert.Equal(2, level.WeakClassifiers.Count);
                Assert.Equal(0, level.Scale);
            }
        }

        [Fact]
        public void A_track_without_a_hard_hat_alarms_once_after_three_sightings_in_a_row()
        {
            var tracks = new DetectivalneNixer();
            var marker = new HelmetAlertMarker();
            var types = new[] { DetectionResultType.HumanWithoutHardHat, DetectionResultType.HumanWithoutHardHat, DetectionResultType.Undefined,
                DetectionResultType.HumanWithoutHardHat, DetectionResultType.HumanWithoutHardHat, DetectionResultType.HumanWithoutHardHat, DetectionResultType.HumanWithoutHardHat };
            var alarms = new List<bool>();
            for (int i = 0; i < types.Length; i++)
            {
                var region = new TrackedRegion(new System.Windows.Rect(0.4 + 0.01 * i, 0.3, 0.1, 0.5), new DetectionRegion(new Rectangle(0, 0, 1, 1)));
                tracks.Update(new[] { new DetectionSample(region, null, types[i], Start.AddSeconds(0.2 * i)) });
                marker.MarkHelmetAlerts(tracks.Tracks);
                alarms.Add(Assert.Single(tracks.GetTrajectoryStates()).Alarm);
            }
            // The Undefined result broke the first run; the third sighting of the second run alarms, once.
            Assert.Equal(new[] { false, false, false, false, false, true, false }, alarms);

            // A sighting too far from the track for the time passed starts a new track.
            var far = new TrackedRegion(new System.Windows.Rect(0.9, 0.3, 0.1, 0.5), new DetectionRegion(new Rectangle(0, 0, 1, 1)));
            tracks.Update(new[] { new DetectionSample(far, null, DetectionResultType.HumanWithoutHardHat, Start.AddSeconds(0.2 * types.Length)) });
            Assert.Equal(2, tracks.Tracks.Count);
        }

        [Fact]
        public void A_sighting_in_a_hard_hat_breaks_the_run_of_sightings_without_one()
        {
            var tracks = new DetectivalneNixer();
            var types = new[] { DetectionResultType.HumanWithoutHardHat, DetectionResultType.HumanInHardHat,
                DetectionResultType.HumanWithoutHardHat, DetectionResultType.HumanWithoutHardHat };
            for (int i = 0; i < types.Length; i++)
            {
                var region = new TrackedRegion(new System.Windows.Rect(0.4 + 0.01 * i, 0.3, 0.1, 0.5), new DetectionRegion(new Rectangle(0, 0, 1, 1)));
                tracks.Update(new[] { new DetectionSample(region, null, types[i], Start.AddSeconds(0.2 * i)) });
                new HelmetAlertMarker().MarkHelmetAlerts(tracks.Tracks);
            }
            Assert.False(Assert.Single(tracks.GetTrajectoryStates()).Alarm);
        }

        [Fact]
        public void The_analyst_raises_the_alarm_for_a_person_without_a_hard_hat()
        {
            var host = new AnalystHost();
            host.Load("028_Server");
            var analyst = host.CreateAnalyst();
            // No model files can be read here (their key material is not in the repository): the analyst is given the
            // detector configured with the stand-in models, as Initialize does with the module's.
            typeof(HardHatDetectionAnalyst).GetField("_installed", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(analyst, false);
            var detector = (HardHatDetector2)typeof(HardHatDetectionAnalyst).GetField("_hardHatDetector", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(analyst);
            var settings = ChannelSpecificSettings.GetDefaultSettings();
            detector.Configure(new Extents(settings.MinObjectSize.Height, settings.MaxObjectSize.Height, settings.MinObjectSize.Y, settings.MaxObjectSize.Y),
                new ImageCropper(new TestToolSet()), settings.Zone.Map, new Models());

            for (int i = 0; i < 4; i++)
                analyst.Process(Person(false, i), PersonMoving, null);
            analyst.Process(Person(false, 4), Frames.Motion(64, 48, Rectangle.Empty), null);
            analyst.Dispose();

            var alert = Assert.Single(host.RaisedOf<HardHatDetectionAlertEvent>());
            Assert.True(host.Raised.Single(r => r.Item1 == alert).Item2);
            Assert.Equal(Start.AddSeconds(0.4), alert.EventTime);
            Assert.Equal(0.4375, alert.Rect.X, 4);
            var shown = host.RaisedOf<TrajectoryStateVisualizationEvent>();
            Assert.Equal(5, shown.Count);
            Assert.True(shown[2].Results.Single().Alarm);
            Assert.Null(shown[4].Results);    // no motion: the overlay is cleared
            Assert.DoesNotContain(host.Log, line => line.Contains("Exception"));
        }
    }
}
