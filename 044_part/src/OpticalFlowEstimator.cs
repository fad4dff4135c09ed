/*
 * Estimates motion along a line segment between two frames with a dense optical flow calculator
 * and returns one value per requested point. On each call the previous frame is copied into
 * managed memory and wrapped as an image. Unless the parameters are manual, a rectangle extractor
 * first rotates and crops that image to a band around the segment. The line processor then samples
 * the flow field along the segment, and small values are zeroed. The flow calculator is built
 * lazily from the parameters' sensitivity, while the extractor and line processor are set up once
 * in the constructor.
 */
using Analysis.Bricks;
using Gardalor;
using System;
using System.Drawing;

internal class OpticalFlowEstimator : TrackProcessor
{
    private readonly FlowSettings _environment;
    private FlowParameters _settings;
    private RectExtractorSettings rectExtractorSettings;
    private CVRectExtractor rectExtractor;
    private OpticalFlowOptions wheelOptions;
    private CVDenseOpticalFlowCalculator _opticalFlowCalc;
    private CVOpticalFlowLineProcessor _opticalFlowLineProcessor;
    /// <summary>
    /// Created on the first call from that frame's stride times height and reused for every later
    /// frame.
    /// </summary>
    private IBytesMemoryManager _memory;

    public OpticalFlowEstimator(FlowSettings t)
    {
        _environment = t;
        // Contrast threshold is zero; this one extractor serves every automatic-mode call.
        rectExtractorSettings = new RectExtractorSettings { ContrastThreshold = 0 };
        rectExtractor = new CVRectExtractor();
        rectExtractor.Initialize(rectExtractorSettings);

        _opticalFlowLineProcessor = new CVOpticalFlowLineProcessor();
        _opticalFlowLineProcessor.Initialize(default(FlowLineOptions));
    }

    /// <summary>
    /// Rebuilds the flow options from Sensitivity; the calculator object is kept across calls and
    /// only re-initialized.
    /// </summary>
    private void UpdateSettings(FlowParameters setting)
    {
        wheelOptions = OpticalFlowExtentions.AssignOpticalFlowOptions(setting.Sensitivity);
        if (_opticalFlowCalc == null)
        {
            _opticalFlowCalc = new CVDenseOpticalFlowCalculator();
        }
        _opticalFlowCalc.Initialize(wheelOptions);
    }

    public override double[] ComputeOpticalFlow(FlowParameters t, Gardalor.ImageData inputPrev, Gardalor.ImageData inputNext, Gardalor.Analysis.BackgroundImage backgrounds)
    {
        // Entries stay zero when the calculator fails or when the line result has fewer values
        // than NumPoints.
        double[] result = new double[t.NumPoints];
        if (!t.IsSettingsChanged(_settings))
        {
            UpdateSettings(t);
            _settings = t;
        }
        int size = inputPrev.Stride * inputPrev.Height;
        if (_memory == null)
        {
            _memory = BytesMemoryFactory.GetMemory(size * 3, size);
        }
        // Only inputPrev is wrapped and fed to the calculator; inputNext and backgrounds are not
        // read here. The usings nest so the pinned bytes outlive the wrapper and the pointer scope
        // that img relies on.
        using (var pinnedPrev = _memory.CreateReferencedBytesFrom(inputPrev.Data))
        {
            using (IDisposableImage frame = new ImageWrapper(inputPrev.Timestamp, new Size(inputPrev.Width, inputPrev.Height), inputPrev.Stride, inputPrev.BitsPerPixel, pinnedPrev))
            {

                using (var outScope = frame.TryGetUnsafeBytes())
                {
                    var img = new SafeImage(
                         outScope.Ptr,
                         inputPrev.Width,
                         inputPrev.Height,
                         inputPrev.Stride,
                         (ulong)inputPrev.Timestamp.Ticks);
                    FloatPoint s = new FloatPoint { X = (float)t.Point_1.X, Y = (float)t.Point_1.Y };
                    FloatPoint c = new FloatPoint { X = (float)t.Point_2.X, Y = (float)t.Point_2.Y };
                    SafeRectExtractorResult extResult = null;
                    if (!t.IsManual)
                    {
                        // Crops a band around the segment and moves s and c to (0, 0.5) and (1,
                        // 0.5), the middles of the left and right edges of the extracted frame.
                        var extData = CalculateRectExtractorData(img, t, ref s, ref c);
                        extResult = (SafeRectExtractorResult)rectExtractor.Process(extData);
                        img = extResult.Frame;
                    }

                    var opticalFlowData = new SafeOFCData(img);
                    _opticalFlowCalc.Update(opticalFlowData);
                    bool isSuccesfull = _opticalFlowCalc.GetState() == UpdateState.Succeeded;
                    if (isSuccesfull)
                    {

                        var opticalFlow = (SafeOFCResult)_opticalFlowCalc.GetResult();


                        var flowData = new SafeOFLineData(opticalFlow, s, c, t.NumPoints);
                        var flowResult = (SafeOFLineResult)_opticalFlowLineProcessor.Process(flowData);
                        for (int i = 0; i < flowResult.FlowVectorSize; i++)
                        {
                            result[i] = flowResult[i];
                            // Drops magnitudes under half a unit, e.g. 0.3 becomes 0 while -0.7 is
                            // kept.
                            if (Math.Abs(result[i]) < 0.5) result[i] = 0;
                        }
                        _opticalFlowLineProcessor.DisposeResult(flowResult);
                    }

                    // Released only after the flow is read, since img points at the extractor's
                    // frame.
                    if (!t.IsManual) rectExtractor.DisposeResult(extResult);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Turns the segment into a rotated rectangle centred at its midpoint, with width equal to the
    /// segment length and height twice the perpendicular extent of DesirableSize. For scaled
    /// endpoints (100,200) and (400,200) on a 640x480 image with DesirableSize.Height 0.1, the
    /// angle is 0, the width is 300, h1 is 48, the height is 96 and the centre is (250,200).
    /// </summary>
    private SafeRectExtractorData CalculateRectExtractorData(SafeImage img, FlowParameters t, ref FloatPoint s, ref FloatPoint c)
    {
        var p0 = PointConverter.ScaleImageWithPadding(s, img.Width, img.Height);
        var p1 = PointConverter.ScaleImageWithPadding(c, img.Width, img.Height);
        double delta = Math.Atan2(p1.Y - p0.Y, p1.X - p0.X);
        double wheelAngle = GeometryMath.CalcRadianToDegrees(delta);
        double h1 = Math.Abs(Math.Sin(delta) * t.DesirableSize.Width * img.Width) + Math.Abs(Math.Cos(delta) * t.DesirableSize.Height * img.Height);
        double l1 = GeometryMath.TwoPointDistance(p0, p1);
        var desirableSize = new QuantizedOffset { Width = (short)Math.Floor(l1), Height = (short)Math.Floor(h1 * 2) };
        var middlePoint = GeometryMath.MiddlePoint(p0, p1);
        s = new FloatPoint { X = 0, Y = 0.5f };
        c = new FloatPoint { X = 1, Y = 0.5f };

        SafeRectExtractorData extData = new SafeRectExtractorData(img, middlePoint, desirableSize, wheelAngle);
        return extData;
    }
}
