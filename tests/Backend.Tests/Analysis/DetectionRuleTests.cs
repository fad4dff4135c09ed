using System;
using System.Linq;
using Analysis.Bricks;
using Xunit;

namespace Backend.Tests.Analysis
{
    public class DetectionRuleTests
    {
        private static void Fill(int[] mask, int width, int x0, int y0, int size)
        {
            for (int y = y0; y < y0 + size; y++)
                for (int x = x0; x < x0 + size; x++)
                    mask[y * width + x] = 1;
        }

        [Fact]
        public void BlobDetectorBoxesEachBlobAndDropsIsolatedPixels()
        {
            const int w = 200, h = 100;
            var mask = new int[w * h];
            Fill(mask, w, 10, 10, 3);
            Fill(mask, w, 150, 60, 3);
            mask[50 * w + 100] = 1;

            var boxes = BlobDetector.DetectBlobs(mask, w, h, 0.01, 1);

            Assert.Equal(2, boxes.Count);
            Assert.Equal(10f / w, boxes[0].Gradient.X, 5);
            Assert.Equal(10f / h, boxes[0].Gradient.Y, 5);
            Assert.Equal(2f / w, boxes[0].Offset.X, 5);
            Assert.Equal(2f / h, boxes[0].Offset.Y, 5);
            Assert.Equal(150f / w, boxes[1].Gradient.X, 5);
            Assert.Equal(0, mask[50 * w + 100]);
            Assert.Equal(2, mask[61 * w + 151]);
        }

        [Fact]
        public void BlobDetectorMergesNearBlobsAndFiltersBySize()
        {
            const int w = 200, h = 100;
            var mask = new int[w * h];
            Fill(mask, w, 10, 10, 3);
            Fill(mask, w, 30, 10, 3);

            var merged = BlobDetector.DetectBlobs((int[])mask.Clone(), w, h, 0.01, 1);
            Assert.Single(merged);
            Assert.Equal(22f / w, merged[0].Offset.X, 5);

            Assert.Empty(BlobDetector.DetectBlobs(mask, w, h, 0.2, 1));
        }

        [Fact]
        public void ThresholdTimeWindowAllowsProlongationWhileEnoughOfThePeriodPasses()
        {
            var window = new ThresholdTimeWindow(0.25, TimeSpan.FromSeconds(10), 1.0);
            for (int i = 0; i < 4; i++)
                window.AddSample(new TimedValue { Time = TimeSpan.FromSeconds(2), Value = 0.5 });
            Assert.Equal(UpdateState.Updating, window.State);
            Assert.True(window.ProlongationAllowed());

            window.AddSample(new TimedValue { Time = TimeSpan.FromSeconds(2), Value = 5 });
            Assert.Equal(UpdateState.Ready, window.State);
            Assert.True(window.ProlongationAllowed());

            window.AddSample(new TimedValue { Time = TimeSpan.FromSeconds(2), Value = 5 });
            Assert.False(window.ProlongationAllowed());
        }

        private static NeighbourDescriptor Descriptor(double value)
        {
            return new NeighbourDescriptor { Values = Enumerable.Repeat(value, 8).ToArray() };
        }

        [Fact]
        public void ContourMatchNeedsRecentRepeatsThatAreRareBeforeAndInTheBackground()
        {
            var spot = Descriptor(10);
            var other = Descriptor(100);
            var history = new[] { other, other, spot, spot, other, other, other, other };
            var background = new[] { other, other };

            Assert.True(ContourAnalysis.IsContourMatch(spot, history, background, 4, 0.4, 0.2, 0.5));
            Assert.False(ContourAnalysis.IsContourMatch(spot, history, new[] { spot, other }, 4, 0.4, 0.2, 0.5));
            var early = new[] { spot, spot, other, other, other, other, other, other };
            Assert.False(ContourAnalysis.IsContourMatch(spot, early, background, 4, 0.4, 0.2, 0.5));
        }

        [Fact]
        public void NeighbourDifferencesRunClockwiseFromTheTop()
        {
            var pixels = new byte[] { 1, 2, 3, 8, 5, 4, 7, 6, 5 };
            var d = ContourAnalysis.ComputeNeighbourDifferences(pixels, 1, 1, 3, 3);
            Assert.Equal(new double[] { -3, -2, -1, 0, 1, 2, 3, -4 }, d.Values);
        }
    }
}
