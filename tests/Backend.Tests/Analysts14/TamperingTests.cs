using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Analysis;
using Tampering.Common;
using Xunit;

namespace Backend.Tests.Analysts14
{
    public class TamperingTests
    {
        private const int W = 160, H = 120;

        /// <summary>The channel's background: a checkerboard of 10 px squares, grey 40 and 200.</summary>
        private static ImageData Checkerboard(int shift = 0)
        {
            return Frames.Gray(W, H, (x, y) => (byte)((((x + shift) / 10) + (y / 10)) % 2 == 0 ? 40 : 200));
        }

        private static BackgroundImage Background(ImageData image, bool isBackground = true)
        {
            return new BackgroundImage { Background = image, IsBackground = Enumerable.Repeat(isBackground, W * H).ToArray() };
        }

        private static readonly bool[] NoMotion = new bool[W * H];

        /// <summary>The checkerboard seen out of focus: an 11x11 box blur.</summary>
        private static ImageData Defocused()
        {
            var sharp = Checkerboard();
            return Frames.Gray(W, H, (x, y) =>
            {
                int sum = 0, n = 0;
                for (int dy = -5; dy <= 5; dy++)
                    for (int dx = -5; dx <= 5; dx++)
                    {
                        int xx = Math.Min(W - 1, Math.Max(0, x + dx)), yy = Math.Min(H - 1, Math.Max(0, y + dy));
                        sum += sharp.Data[yy * sharp.Stride + xx * 3];
                        n++;
                    }
                return (byte)(sum / n);
            });
        }

        [Fact]
        public void Analyst_raises_an_alert_once_for_a_covered_view_and_only_for_the_kinds_chosen()
        {
            var host = new AnalystHost();
            host.Load("040_hnmC6TeB8rrQBVXJqCUJVGA0THFb");
            Assert.Equal(new[] { typeof(TamperingOnScreenEvent), typeof(TamperingAlertEvent), typeof(TamperingNoAlertEvent) }, host.Events);
            var all = host.CreateAnalyst();
            var lightOnly = new AnalystHost();
            lightOnly.Load("040_hnmC6TeB8rrQBVXJqCUJVGA0THFb");
            var onlyGlare = lightOnly.CreateAnalyst(new TamperingSettings { Enum = TamperingType.Lightening });
            Assert.True(all.NeedBackground);

            var covered = Frames.Gray(W, H, (x, y) => 20);
            var motion = Frames.Motion(W, H, Rectangle.Empty);
            all.Process(covered, motion, Background(Checkerboard()));
            Assert.Empty(host.Raised);    // the first 15 s after the start are skipped

            Thread.Sleep(15500);
            all.Process(covered, motion, Background(Checkerboard()));
            all.Process(covered, motion, Background(Checkerboard()));
            onlyGlare.Process(covered, motion, Background(Checkerboard()));

            var alert = Assert.Single(host.RaisedOf<TamperingAlertEvent>());
            Assert.Equal(TamperingType.CameraCovered, alert.Types & TamperingType.CameraCovered);
            Assert.True(host.Raised.Single(r => r.Item1 is TamperingAlertEvent).Item2);
            Assert.Equal(2, host.RaisedOf<TamperingOnScreenEvent>().Count);
            Assert.Empty(lightOnly.Raised);
            Assert.Empty(host.Log);
        }

        [Fact]
        public void Block_gradients_tell_a_defocused_view_from_a_sharp_one()
        {
            var detector = new BlockGradientDetector();
            Assert.Equal(TamperingType.None, detector.Detect(Checkerboard(), Background(Checkerboard()), NoMotion));
            Assert.Equal(TamperingType.Defocusing, detector.Detect(Defocused(), Background(Checkerboard()), NoMotion));
            // Blocks where most pixels move are not judged.
            Assert.Equal(TamperingType.None, detector.Detect(Defocused(), Background(Checkerboard()), Enumerable.Repeat(true, W * H).ToArray()));
        }

        [Fact]
        public void Brightness_and_covered_view_need_a_peak_that_the_background_lacks()
        {
            var glare = Frames.Gray(W, H, (x, y) => 250);
            var dark = Frames.Gray(W, H, (x, y) => 20);
            Assert.Equal(TamperingType.Lightening, new BrightnessDetector().Detect(glare, Background(Checkerboard()), NoMotion));
            Assert.Equal(TamperingType.None, new BrightnessDetector().Detect(glare, Background(glare), NoMotion));
            Assert.Equal(TamperingType.CameraCovered, new CoveredCameraDetector().Detect(dark, Background(Checkerboard()), NoMotion));
            Assert.Equal(TamperingType.None, new CoveredCameraDetector().Detect(Checkerboard(), Background(Checkerboard()), NoMotion));
            // Nothing is reported while under half of the frame is known background.
            Assert.Equal(TamperingType.None, new CoveredCameraDetector().Detect(dark, Background(Checkerboard(), false), NoMotion));
        }

        [Fact]
        public void A_moved_camera_is_a_background_unlike_the_one_ten_updates_back()
        {
            var detector = new FrameHistoryDetector();
            for (int i = 0; i < 10; i++)
                Assert.Equal(TamperingType.None, detector.Detect(Checkerboard(), Background(Checkerboard()), NoMotion));
            Assert.Equal(TamperingType.CameraMoving, detector.Detect(Checkerboard(), Background(Checkerboard(10)), NoMotion));
        }
    }
}
