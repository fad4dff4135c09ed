using System;
using System.Windows;
using Analysis.Bricks.Algorithms;
using Xunit;

namespace Backend.Tests.Analysis
{
    public class TransformTests
    {
        private static void Near(Point expected, Point actual)
        {
            Assert.Equal(expected.X, actual.X, 6);
            Assert.Equal(expected.Y, actual.Y, 6);
        }

        [Fact]
        public void FourPointsGiveTheProjectiveTransformThatMapsThem()
        {
            var h = new Homography(2, 0.1, 5, -0.2, 1.5, 3, 0.001, 0.002, 1);
            var source = new[] { new Point(0, 0), new Point(100, 0), new Point(100, 80), new Point(0, 80) };
            var target = Array.ConvertAll(source, p => Homography.Transform(h, p));

            var transform = TransformEstimator.EstimateTransform(source, target, 1);

            Assert.IsType<ProjectiveTransform>(transform);
            for (int i = 0; i < 4; i++)
                Near(target[i], transform * source[i]);
            Near(Homography.Transform(h, new Point(37, 21)), transform * new Point(37, 21));
        }

        [Fact]
        public void PolynomialTransformFitsAnAffineMapFromMorePoints()
        {
            Func<Point, Point> affine = p => new Point(3 + 2 * p.X - p.Y, -1 + 0.5 * p.X + 4 * p.Y);
            var source = new[] { new Point(0, 0), new Point(10, 0), new Point(0, 10), new Point(7, 3), new Point(4, 9) };
            var target = Array.ConvertAll(source, p => affine(p));

            var transform = TransformEstimator.EstimateTransform(source, target, 3);

            Assert.IsType<PolynomialTransform>(transform);
            Near(affine(new Point(-5, 12)), transform * new Point(-5, 12));
        }

        [Fact]
        public void TransformEstimationRefusesBadInput()
        {
            var three = new[] { new Point(0, 0), new Point(1, 0), new Point(0, 1) };
            Assert.Throws<ArgumentException>(() => TransformEstimator.EstimateTransform(three, new[] { new Point(0, 0) }, 3));
            Assert.Throws<ArgumentException>(() => TransformEstimator.EstimateTransform(new[] { new Point(0, 0), new Point(1, 1) }, new[] { new Point(0, 0), new Point(1, 1) }, 3));
            Assert.Throws<ArgumentException>(() => new PolynomialTransform(2));
        }

        [Fact]
        public void PolynomialFitterRecoversTheCoefficients()
        {
            var x = new double[] { -2, -1, 0, 1, 2, 3 };
            var y = Array.ConvertAll(x, v => 1 - 2 * v + 0.5 * v * v);

            var c = new PolynomialFitter().FitPolynomial(x, y, 3);

            Assert.Equal(1, c[0], 6);
            Assert.Equal(-2, c[1], 6);
            Assert.Equal(0.5, c[2], 6);
        }

        [Fact]
        public void LinearTransformPassesThroughBothPoints()
        {
            var t = new LinearTransform(1, 3, 3, 7);
            Assert.Equal(3, t * 1.0);
            Assert.Equal(7, t * 3.0);
            Assert.Equal(double.PositiveInfinity, new LinearTransform(2, 1, 2, 5) * 1.0);
        }

        [Fact]
        public void HeightTransformScalesTheHeightByTheRatioOfBothLinearMaps()
        {
            var floor = TransformEstimator.EstimateTransform(
                new[] { new Point(0, 0), new Point(1, 0), new Point(1, 1), new Point(0, 1) },
                new[] { new Point(0, 0), new Point(2, 0), new Point(2, 2), new Point(0, 2) }, 1);
            var t = new PerspectiveHeightTransform(floor,
                new PointTime { Position = new Point(0, 0), Time = 1 }, new PointTime { Position = new Point(0, 1), Time = 2 },
                new PointTime { Position = new Point(0, 0), Time = 1 }, new PointTime { Position = new Point(0, 2), Time = 5 });

            var result = t * new PointTime { Position = new Point(0.5, 1), Time = 10 };

            Near(new Point(1, 2), result.Position);
            Assert.Equal(10 * 5 / 2.0, result.Time, 6);
        }
    }
}
