using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Gardalor;
using Gardalor.Analysis;
using Xunit;

namespace Backend.Tests.Analysis
{
    /// <summary>062_part: the people detector (through the Bricks classifier), change detection and track continuation.</summary>
    public class DetectorsTests
    {
        /// <summary>A white 400x300 BGR24 frame with a dark upright figure at x 185..214, y 90..209.</summary>
        private static ImageData FrameWithFigure()
        {
            const int w = 400, h = 300;
            var data = new byte[w * h * 3];
            for (int i = 0; i < data.Length; i++)
                data[i] = 255;
            for (int y = 90; y < 210; y++)
                for (int x = 185; x < 215; x++)
                    for (int c = 0; c < 3; c++)
                        data[(y * w + x) * 3 + c] = 20;
            return new ImageData(w, h, data, new DateTime(2020, 1, 1), 24, w * 3);
        }

        internal static MotionObject Block(short x0, short y0, short size)
        {
            var xs = new List<short>();
            var ys = new List<short>();
            for (short y = y0; y < y0 + size; y++)
                for (short x = x0; x < x0 + size; x++)
                {
                    xs.Add(x);
                    ys.Add(y);
                }
            return new MotionObject(xs.ToArray(), ys.ToArray(), 40, 30);
        }

        [Fact]
        public void HumanDetectorFindsTheFigureOnTheUpscaledFrame()
        {
            using (var detector = new HumanDetector())
            {
                detector.Configure(new DetectorSettings { DetectionStep = 4 });
                ImageData scaled;
                var found = detector.Detect(FrameWithFigure(), null, out scaled);

                Assert.Equal(550, scaled.Width);
                Assert.Equal(412, scaled.Height);
                Assert.NotEmpty(found);
                // The figure on the scaled frame: x 254..295, y 124..288.
                var figure = new RectangleF(254, 124, 42, 165);
                Assert.All(found, d => Assert.True(figure.IntersectsWith(new RectangleF((float)d.X, (float)d.Y, (float)d.Width, (float)d.Height))));
                Assert.All(found, d => Assert.True(d.ClassificationScore >= 0.5));
            }
        }

        [Fact]
        public void HumanDetectorSearchesOnlyWhereTheMotionMapMoves()
        {
            using (var detector = new HumanDetector())
            {
                detector.Configure(new DetectorSettings { DetectionStep = 4 });
                ImageData scaled;
                var elsewhere = new MotionMap(new short[30, 40], new List<MotionObject> { Block(2, 2, 3) });
                Assert.Empty(detector.Detect(FrameWithFigure(), elsewhere, out scaled));

                var onFigure = new MotionMap(new short[30, 40], new List<MotionObject> { Block(2, 2, 3), Block(18, 12, 3) });
                Assert.NotEmpty(detector.Detect(FrameWithFigure(), onFigure, out scaled));
            }
        }

        [Fact]
        public void ScanRangeCheckerKeepsHeightsThatFitThePerspective()
        {
            var window = new SearchWindow(0.1, 0.5);
            // Bottom at row 200 of 400: expected height (0.1 + 0.4 * 0.5) * 400 = 120.
            Assert.True(ScanRangeChecker.RectCondition(80, 120, 0.9, 400, window, 1.8));
            Assert.False(ScanRangeChecker.RectCondition(140, 60, 0.9, 400, window, 1.8));
            Assert.False(ScanRangeChecker.RectCondition(40, 160, 0.9, 400, window, 1.8));
            Assert.True(ScanRangeChecker.RectCondition(0, 5, 0.9, 400, null, 1.8));
        }

        [Fact]
        public void ChangeDetectorReportsTheLargestUniformRadiusFirst()
        {
            const int w = 15, h = 15;
            var data = new byte[w * h * 3];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int c = 0; c < 3; c++)
                        data[(y * w + x) * 3 + c] = (byte)(x >= 4 && x <= 10 && y >= 4 && y <= 10 ? 200 : 100);

            var changes = ChangeDetector.FindChanges(data, w, h, w * 3);

            var first = changes[0];
            Assert.Equal(7, first.X);
            Assert.Equal(7, first.Y);
            Assert.Equal(3, first.Scale);
            Assert.Equal(200, first.Channel1);
            Assert.True(changes.Skip(1).All(d => d.Scale <= first.Scale));
            // A uniform picture has no change, at its border neither.
            Assert.Empty(ChangeDetector.FindChanges(Enumerable.Repeat((byte)100, w * h * 3).ToArray(), w, h, w * 3));
        }

        [Fact]
        public void TrajectoryValidatorExtrapolatesBoundsAndRefusesLongGaps()
        {
            var t0 = new DateTime(2020, 1, 1);
            var history = Enumerable.Range(0, 3)
                .Select(i => new TrackedObservation(new RectangleF(0.1f + 0.1f * i, 0.2f, 0.1f, 0.3f), t0.AddMilliseconds(100 * i), null))
                .ToList();

            RectangleF predicted;
            float span;
            TrajectoryValidator.InterpolateBounds(history, t0.AddMilliseconds(300), out predicted, out span);
            Assert.Equal(0.4f, predicted.Left, 4);
            Assert.Equal(0.5f, predicted.Right, 4);
            Assert.Equal(0.2f, predicted.Top, 4);
            Assert.Equal(200f, span);

            double score;
            var late = new TrackedObservation(new RectangleF(0.4f, 0.2f, 0.1f, 0.3f), t0.AddSeconds(11), null);
            Assert.False(TrajectoryValidator.TryEstimateMatch(late, history, false, out score));

            // A standing object goes on; without descriptors the fine check decides, so a jump past its tolerance does not.
            var box = new RectangleF(0.4f, 0.2f, 0.1f, 0.3f);
            var still = Enumerable.Range(0, 3).Select(i => new TrackedObservation(box, t0.AddMilliseconds(100 * i), null)).ToList();
            Assert.True(TrajectoryValidator.TryEstimateMatch(new TrackedObservation(box, t0.AddMilliseconds(300), null), still, false, out score));
            box.Offset(0.2f, 0);
            Assert.False(TrajectoryValidator.TryEstimateMatch(new TrackedObservation(box, t0.AddMilliseconds(300), null), still, false, out score));
        }
    }
}
