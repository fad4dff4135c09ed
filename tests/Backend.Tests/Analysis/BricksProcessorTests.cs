using System;
using System.Runtime.InteropServices;
using Analysis.Bricks;
using Xunit;

namespace Backend.Tests.Analysis
{
    /// <summary>
    /// One call per native processor of 047_Bricks, through its managed wrapper into the native
    /// library (the stand-in under stubs/Bricks).
    /// </summary>
    public class BricksProcessorTests : IDisposable
    {
        private GCHandle[] _pins = new GCHandle[0];

        public void Dispose()
        {
            foreach (var pin in _pins)
                pin.Free();
        }

        /// <summary>A grey image (one byte a pixel) over a pinned array.</summary>
        private SafeImage Gray(int width, int height, params byte[] pixels)
        {
            var pin = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            Array.Resize(ref _pins, _pins.Length + 1);
            _pins[_pins.Length - 1] = pin;
            return new SafeImage(pin.AddrOfPinnedObject(), width, height, width, 0);
        }

        [Fact]
        public void AbsSubtractorReturnsThePixelwiseDifference()
        {
            using (var subtractor = new CVImageAbsSubtractor())
            {
                subtractor.Initialize(new OperationType());
                var a = Gray(3, 1, 10, 200, 50);
                var b = Gray(3, 1, 30, 100, 50);
                var result = (SafeImageOperationResult)subtractor.Process(
                    new SafeData<TripleIndex>(new TripleIndex { First = a.Target, Second = b.Target }));
                var image = result.Image;
                Assert.Equal(3, image.Width);
                Assert.Equal(new byte[] { 20, 100, 0 }, SubArray(image.ToArray(), 3));
                subtractor.DisposeResult(result);
                Assert.True(result.IsDisposed);
            }
        }

        [Fact]
        public void BackgroundModelLearnsAndReportsItsStage()
        {
            using (var model = new CVBackgroundModel())
            {
                model.Initialize(new BackgroundSettings { Key = new ScoredIndex { Score = 0.5f }, LearningFrames = 2 });
                Assert.Equal(UpdateState.Preparing, model.GetState());
                var first = (SafeBackgroundResult)model.Process(new SafeData<PairRecord>(new PairRecord { Body = Gray(2, 1, 100, 0).Target }));
                Assert.Equal(UpdateState.Updating, model.GetState());
                var second = (SafeBackgroundResult)model.Process(new SafeData<PairRecord>(new PairRecord { Body = Gray(2, 1, 200, 0).Target }));
                Assert.Equal(UpdateState.Ready, model.GetState());
                Assert.Equal(new byte[] { 150, 0 }, SubArray(second.Background.ToArray(), 2));
                model.DisposeResult(first);
                model.DisposeResult(second);
            }
        }

        [Fact]
        public void FloatImageUpdaterAveragesTheImages()
        {
            using (var updater = new CustomFloatImageUpdaterBlock())
            using (var a = new SafeFloatImage(2, 1, new float[] { 1, 3 }))
            using (var b = new SafeFloatImage(2, 1, new float[] { 3, 7 }))
            {
                updater.Initialize(new FloatImageUpdaterOptions { Key = new ScoredIndex { Score = 0.5f }, LearningFrames = 1 });
                updater.DisposeResult(updater.Process(new SafeData<DescriptorRecord>(new DescriptorRecord { Body = a.Target })));
                var result = (SafeFloatImage)updater.Process(new SafeData<DescriptorRecord>(new DescriptorRecord { Body = b.Target }));
                Assert.Equal(2f, result[0]);
                Assert.Equal(5f, result[1]);
                updater.DisposeResult(result);
            }
        }

        [Fact]
        public void ColorCalculatorComparesHistograms()
        {
            using (var calculator = new CVColorCalculator())
            {
                calculator.Initialize(new MethodRecord { Method = ComparisonMethod.Intersect });
                var a = Gray(4, 1, 0, 0, 255, 255);
                var b = Gray(4, 1, 0, 255, 255, 255);
                var same = (SafeColorComparingOutputData)calculator.Process(new SafeData<MultiBufferRecord>(new MultiBufferRecord { First = a.Target, Second = a.Target }));
                var other = (SafeColorComparingOutputData)calculator.Process(new SafeData<MultiBufferRecord>(new MultiBufferRecord { First = a.Target, Second = b.Target }));
                Assert.Equal(1.0, same.Value, 6);
                Assert.Equal(0.75, other.Value, 6);
                calculator.DisposeResult(same);
                calculator.DisposeResult(other);
            }
        }

        private static readonly byte[] TwoBlobs =
        {
            1, 1, 0, 0, 0, 0,
            1, 1, 0, 1, 1, 1,
            0, 0, 0, 1, 1, 1,
            0, 0, 0, 1, 1, 1,
        };

        [Fact]
        public unsafe void ContourCalculatorTracesTheLargestRegion()
        {
            using (var calculator = new CVContourCalculator())
            {
                calculator.Initialize(new ApproximationSettings { Approximation = ApproximationMode.APPROX_SIMPLE, Contour = ContourSelect.MaxArea });
                fixed (byte* mask = TwoBlobs)
                {
                    var input = new ComplexRecord { Descriptor = new RawBuffer { Data = mask, Width = 6, Height = 4 } };
                    var result = (SafeContourResult)calculator.Process(new SafeData<ComplexRecord>(input));
                    var contour = result.Contour;
                    Assert.Equal(4, contour.Count);
                    Assert.Equal(3f, contour[0].X);
                    Assert.Equal(1f, contour[0].Y);
                    calculator.DisposeResult(result);
                }
            }
        }

        private static FloatPoint[] Square(float x, float y, float side)
        {
            return new[]
            {
                new FloatPoint { X = x, Y = y }, new FloatPoint { X = x + side, Y = y },
                new FloatPoint { X = x + side, Y = y + side }, new FloatPoint { X = x, Y = y + side }
            };
        }

        [Fact]
        public void ContourRateCalculatorMatchesShapes()
        {
            using (var calculator = new CVContourRateCalculator())
            using (var small = new SafeContour(Square(0, 0, 10)))
            using (var large = new SafeContour(Square(5, 5, 20)))
            using (var bar = new SafeContour(new[] { new FloatPoint { X = 0, Y = 0 }, new FloatPoint { X = 40, Y = 0 }, new FloatPoint { X = 40, Y = 4 }, new FloatPoint { X = 0, Y = 4 } }))
            {
                calculator.Initialize(new ShapeMatchParams { Method = ShapeMatchingMethod.ContoursMatchI2 });
                var alike = (SafeContourRateMeasuringOutputData)calculator.Process(new SafeData<DoubleRecord>(new DoubleRecord { Minimum = small.Target, Maximum = large.Target }));
                var unlike = (SafeContourRateMeasuringOutputData)calculator.Process(new SafeData<DoubleRecord>(new DoubleRecord { Minimum = small.Target, Maximum = bar.Target }));
                Assert.True(alike.Value < unlike.Value);
                calculator.DisposeResult(alike);
                calculator.DisposeResult(unlike);
            }
        }

        [Fact]
        public void ClustererFindsEveryRegionWithItsCentre()
        {
            using (var clusterer = new CVClustererContours())
            {
                clusterer.Initialize(new ScoredValue { Score = 1 });
                var result = (SafeClustererResult)clusterer.Process(new SafeData<TypedPair>(new TypedPair { Body = Gray(6, 4, TwoBlobs).Target }));
                Assert.Equal(2, result.Count);
                Assert.Equal(0.5f, result[0].ClusterCenter.X);
                Assert.Equal(4f, result[1].ClusterCenter.X);
                Assert.Equal(2f, result[1].ClusterCenter.Y);
                Assert.True(result[1].ClusterContour.Count >= 4);
                clusterer.DisposeResult(result);
            }
        }

        [Fact]
        public void IntersectionProcessorCountsTheCommonArea()
        {
            using (var processor = new CVContourIntersectionProcessor())
            using (var a = new SafeContour(Square(0, 0, 4)))
            using (var b = new SafeContour(Square(2, 2, 4)))
            {
                processor.Initialize(new IdentityHolder());
                var result = (SafeContourIntersectionProcessorResult)processor.Process(new SafeData<TripleRecord>(new TripleRecord { First = a.Target, Second = b.Target }));
                Assert.Equal(9, result.Count);
                processor.DisposeResult(result);
            }
        }

        [Fact]
        public void MaskProcessorKeepsTheValueRange()
        {
            using (var processor = new CVContourMaskProcessor())
            {
                processor.Initialize(new WeightedKey());
                var input = new IntRange { Body = Gray(4, 1, 10, 60, 120, 250).Target, Start = 50, End = 130 };
                var result = (SafeContourMaskProcessorResult)processor.Process(new SafeData<IntRange>(input));
                Assert.Equal(new byte[] { 0, 255, 255, 0 }, result.ToArray());
                processor.DisposeResult(result);
            }
        }

        [Fact]
        public void DenoisingFilterSmoothsSmallNoise()
        {
            using (var filter = new CVFastNlMeansDenoisingFilter())
            {
                filter.Initialize(new CoreWrapper { Inner = new ScoredIndex { Score = 20 } });
                var noisy = Gray(5, 1, 100, 106, 100, 94, 100);
                var result = (SafeFilterResult)filter.Process(new SafeData<PairRef>(new PairRef { Body = noisy.Target }));
                var pixels = result.Image.ToArray();
                Assert.InRange(pixels[1], 100, 104);
                Assert.InRange(pixels[3], 96, 100);
                filter.DisposeResult(result);
            }
        }

        [Fact]
        public unsafe void OpticalFlowLineProcessorProjectsTheFlowOnTheLineNormal()
        {
            var field = new FloatVector[4 * 4];
            for (int i = 0; i < field.Length; i++)
                field[i] = new FloatVector { X = 5, Y = 2 };
            using (var processor = new CVOpticalFlowLineProcessor())
            {
                processor.Initialize(default(OpticalFlowLineInputData));
                fixed (FloatVector* vectors = field)
                {
                    var flow = new IndexedPoint { Row = 4, Column = 4, Points = vectors };
                    var input = new RegionRecord
                    {
                        Min = new BitmapRecord { Points = &flow },
                        Max = new FloatPoint { X = 0, Y = 0.5f },
                        Extent = new FloatPoint { X = 1, Y = 0.5f },
                        Flags = 3
                    };
                    var result = (SafeOFLineResult)processor.Process(new SafeData<RegionRecord>(input));
                    Assert.Equal(3, result.FlowVectorSize);
                    Assert.Equal(2f, result[0], 4);
                    Assert.Equal(2f, result[2], 4);
                    processor.DisposeResult(result);
                }
            }
        }

        [Fact]
        public void RectExtractorCropsARotatedRectangle()
        {
            using (var extractor = new CVRectExtractor())
            {
                extractor.Initialize(new ShortScore());
                var image = Gray(3, 3, 1, 2, 3, 4, 5, 6, 7, 8, 9);
                var input = new ExtendedRecord
                {
                    Body = image.Target,
                    Tag = new ShortPoint { X = 1, Y = 1 },
                    Mode = new ShortPair { X = 1, Y = 3 },
                    Scale = 90
                };
                var result = (SafeRectExtractorResult)extractor.Process(new SafeData<ExtendedRecord>(input));
                var frame = result.Frame;
                Assert.Equal(1, frame.Width);
                Assert.Equal(3, frame.Height);
                var bytes = frame.ToArray();
                Assert.Equal(new byte[] { 6, 5, 4 }, new[] { bytes[0], bytes[frame.Stride], bytes[2 * frame.Stride] });
                extractor.DisposeResult(result);
            }
        }

        [Fact]
        public void ProcessingBeforeInitializeIsRefused()
        {
            using (var subtractor = new CVImageAbsSubtractor())
                Assert.Throws<InvalidOperationException>(() => subtractor.Process(new SafeData<TripleIndex>(new TripleIndex())));
        }

        private static byte[] SubArray(byte[] bytes, int count)
        {
            var result = new byte[count];
            Array.Copy(bytes, result, count);
            return result;
        }
    }
}
