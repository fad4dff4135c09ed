using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Analysis;
using SmokeFireDetectorLogic;
using Xunit;

namespace Backend.Tests.Analysts14
{
    public class SmokeFireTests : IDisposable
    {
        private readonly string appPath = Path.Combine(Path.GetTempPath(), "sfd-" + Guid.NewGuid().ToString("N"));

        public SmokeFireTests()
        {
            // The smoke classifier's folder: <AppPath>\Plugins\SmokeFireDetector\Resources\SmokeClassifier.
            Directory.CreateDirectory(Path.Combine(appPath, "Plugins", "SmokeFireDetector", "Resources", "SmokeClassifier"));
        }

        public void Dispose()
        {
            Directory.Delete(appPath, true);
        }

        private static readonly (byte, byte, byte) FlameA = (50, 120, 220), FlameB = (50, 100, 180);

        /// <summary>640x480: a grey checkerboard of 8 px squares, with a 160x120 patch of the given colour at (320, 240).</summary>
        private static ImageData Scene((byte, byte, byte)? patch)
        {
            return Frames.Make(640, 480, (x, y) =>
            {
                if (patch.HasValue && x >= 320 && x < 480 && y >= 240 && y < 360)
                    return patch.Value;
                byte v = (byte)(((x / 8) + (y / 8)) % 2 == 0 ? 90 : 130);
                return (v, v, v);
            });
        }

        private static readonly MotionMap NoMotion = Frames.Motion(64, 48, Rectangle.Empty);

        private AnalystHost Host()
        {
            var host = new AnalystHost(appPath);
            host.Load("016_SmokeFireDetectorLogic");
            host.Load("051_FireDetectorLogics");
            return host;
        }

        [Fact]
        public void Analyst_raises_a_fire_alarm_for_a_flickering_flame_and_clears_it()
        {
            var host = Host();
            Assert.Equal(new[] { typeof(SmokeAlarmEvent), typeof(SmokeVisualisatorEvent), typeof(FireAlarmEvent), typeof(FireVisualisatorEvent) }, host.Events);
            var analyst = host.CreateAnalyst(new SmokeFireDetectorSettings { DetectFire = true });

            analyst.Process(Scene(null), NoMotion, null);
            analyst.Process(Scene(FlameA), NoMotion, null);
            analyst.Process(Scene(FlameB), NoMotion, null);
            analyst.Process(Scene(null), NoMotion, null);

            var alarm = Assert.Single(host.Raised.Where(r => r.Item2));
            var fire = Assert.IsType<FireAlarmEvent>(alarm.Item1);
            // The flame covers x 0.5..0.75, y 0.5..0.75 of the frame (its rim is not inside a flame patch).
            Assert.InRange(fire.Rect.X, 0.49, 0.52);
            Assert.InRange(fire.Rect.Right, 0.73, 0.76);
            Assert.InRange(fire.Rect.Y, 0.49, 0.52);
            var cleared = host.RaisedOf<FireVisualisatorEvent>().Last();
            Assert.Equal(DetectorState.NoSmoke, cleared.State);
            Assert.Empty(host.RaisedOf<SmokeVisualisatorEvent>());
            analyst.Dispose();
        }

        [Fact]
        public void A_still_flame_coloured_area_is_fire_only_for_the_fast_alarm()
        {
            var normal = Host();
            var fast = Host();
            var normalAnalyst = normal.CreateAnalyst(new SmokeFireDetectorSettings { DetectFire = true, FireLogicType = FireLogicType.Normal });
            var fastAnalyst = fast.CreateAnalyst(new SmokeFireDetectorSettings { DetectFire = true, FireLogicType = FireLogicType.FastAlarm });
            for (int i = 0; i < 3; i++)
            {
                normalAnalyst.Process(Scene(FlameA), NoMotion, null);
                fastAnalyst.Process(Scene(FlameA), NoMotion, null);
            }
            Assert.Empty(normal.Raised);
            Assert.Single(fast.RaisedOf<FireAlarmEvent>());

            // The same still area moving on the motion map is fire for the normal logic too.
            normalAnalyst.Process(Scene(FlameA), Frames.Motion(64, 48, new Rectangle(32, 24, 16, 12)), null);
            Assert.Single(normal.RaisedOf<FireAlarmEvent>());
        }

        [Fact]
        public void Fire_seen_again_within_30_seconds_is_shown_but_raises_no_second_alarm()
        {
            var host = Host();
            var analyst = host.CreateAnalyst(new SmokeFireDetectorSettings { DetectFire = true, FireLogicType = FireLogicType.FastAlarm });
            analyst.Process(Scene(FlameA), NoMotion, null);
            analyst.Process(Scene(null), NoMotion, null);
            analyst.Process(Scene(FlameA), NoMotion, null);

            Assert.Single(host.RaisedOf<FireAlarmEvent>());
            Assert.Equal(new[] { DetectorState.NoSmoke, DetectorState.StrongSmoke }, host.RaisedOf<FireVisualisatorEvent>().Select(e => e.State).ToArray());
            // A thin flame-coloured line is no fire patch.
            var line = Frames.Make(640, 480, (x, y) => y == 100 || y == 101 ? FlameA : ((byte)90, (byte)90, (byte)90));
            var other = Host();
            var lineAnalyst = other.CreateAnalyst(new SmokeFireDetectorSettings { DetectFire = true, FireLogicType = FireLogicType.FastAlarm });
            lineAnalyst.Process(line, NoMotion, null);
            Assert.Empty(other.Raised);
        }

        [Fact]
        public void Smoke_without_its_classifier_folder_stops_the_analyst()
        {
            var host = new AnalystHost(Path.Combine(appPath, "nowhere"));
            host.Load("051_FireDetectorLogics");
            var analyst = host.CreateAnalyst();    // default settings: smoke and fire
            Assert.Throws<DirectoryNotFoundException>(() => analyst.Process(Scene(null), NoMotion, null));
            analyst.Process(Scene(FlameA), NoMotion, null);
            Assert.Empty(host.Raised);
        }

        [Fact]
        public unsafe void Haze_that_hides_the_background_is_weak_then_strong_smoke()
        {
            Host();
            var detector = new SmokeDetector();
            Assert.True(detector.IsSizeSupported(new System.Windows.Size(320, 240)));
            // Scores of the first minute after the start are ignored: start a minute earlier.
            typeof(SmokeDetector).GetField("lastInitTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(detector, DateTime.Now.AddMinutes(-2));

            var background = Frames.Gray(320, 240, (x, y) => (byte)(((x / 8) + (y / 8)) % 2 == 0 ? 40 : 200));
            // A light grey haze over x 80..160, y 80..160: 90 % grey 200.
            var smoke = Frames.Gray(320, 240, (x, y) =>
            {
                byte v = background.Data[y * background.Stride + x * 3];
                return x >= 80 && x < 160 && y >= 80 && y < 160 ? (byte)(0.1 * v + 0.9 * 200) : v;
            });
            var results = new[] { background, smoke, smoke, smoke, smoke, smoke }.Select(frame =>
            {
                fixed (byte* data = frame.Data)
                {
                    var region = new ImageBuffer { Data = data, Width = frame.Width, Height = frame.Height, Stride = frame.Stride };
                    return detector.Analyze(new DetectionInput(null, region, frame));
                }
            }).ToList();
            detector.Dispose();

            Assert.Null(results[0].DetectorEvent);
            Assert.Null(results[1].DetectorEvent);    // the score rises over frames
            var weak = Assert.IsType<SmokeVisualisatorEvent>(results[3].DetectorEvent);
            Assert.Equal(DetectorState.WeakSmoke, weak.State);
            Assert.False(results[3].IsAlarmEvent);
            var strong = results.Select(r => r.DetectorEvent).OfType<SmokeAlarmEvent>().Single();
            Assert.True(results.Single(r => r.DetectorEvent == strong).IsAlarmEvent);
            Assert.InRange(strong.Rect.X, 0.24, 0.26);
            Assert.InRange(strong.Rect.Width, 0.24, 0.26);
        }
    }
}
