/*
 * Decides whether the camera looks covered by comparing 51-bin histograms of the current frame,
 * the background and their absolute difference. ComputeAnalysis reduces each frame to four
 * features. IsTampered applies the threshold test to them, and ToTamperingType maps the verdict to
 * a tampering kind. UpdateFrameFeatures and IsBrightnessAboveLimit form a separate path that
 * carries an extrapolation state from frame to frame through _currentState. The result of that
 * path therefore depends on the order and number of its calls.
 */
using Gardalor.Analysis;
using Tampering.Common;

internal class CoveredCameraDetector : TamperDetectorBase
{
    /// <summary>
    /// Feature set shared by both paths: ComputeAnalysis fills the last four fields, while
    /// UpdateFrameFeatures fills only SmoothedScore.
    /// </summary>
    public class CoveredCameraFeatures : DetectionResultBase
    {
        public float SmoothedScore;

        public float PreviousBrightness;

        public float PreviousDifference;

        public float BrightnessMean;

        public float BackgroundMean;

        public float DifferenceRatio;

        public float ForegroundRatio;
    }

    /// <summary>
    /// Number of leading difference-histogram bins that ComputeAverageBefore uses to produce
    /// DifferenceRatio.
    /// </summary>
    private const int DifferenceLowBins = 6;

    private const float MaxDifferenceRatio = 0.6f;

    private const float BrightnessFactor = 5f;

    private const float MinForegroundRatio = 0.2f;

    private const float BrightnessLimit = 10f;

    private int _frameCount;

    private ExtrapolationState _currentState;

    private ExtrapolationState _nextState;

    /// <summary>
    /// Both extrapolation states start at zero, so the first UpdateFrameFeatures call extrapolates
    /// from an all-zero history.
    /// </summary>
    public CoveredCameraDetector()
    {
        _currentState = new ExtrapolationState
        {
            Current = 0.0f,
            Previous = 0.0f,
            Step = 0.0f,
            Curvature = 0.0f
        };
        _nextState = new ExtrapolationState
        {
            Current = 0.0f,
            Previous = 0.0f,
            Step = 0.0f,
            Curvature = 0.0f
        };
    }

    protected override DetectionResultBase ComputeAnalysis(byte[] currentImageData,
        BackgroundImage backgroundImage)
    {
        byte[] backgroundGray = GetBackgroundGray(backgroundImage);
        int[] brightnessHistogram = BuildHistogram(currentImageData, "Brightness", 51, PixelCount);
        int[] backgroundHistogram = BuildHistogram(backgroundGray, "Background", 51, PixelCount);
        // The frame's most populated brightness bin; both histograms are read at this same bin, so
        // frame and background are compared at the frame's dominant level.
        int peakIndex = FindPeakIndex(brightnessHistogram, 0, 51);
        float brightnessMean = SmoothAt(brightnessHistogram, peakIndex, 51);
        float backgroundMean = SmoothAt(backgroundHistogram, peakIndex, 51);
        int[] differenceHistogram = BuildHistogram(ComputeAbsDifference(currentImageData, backgroundGray), "Difference", 51, PixelCount);
        float differenceRatio = ComputeAverageBefore(differenceHistogram, DifferenceLowBins, PixelCount);
        float foregroundRatio = ComputeRatio(brightnessHistogram[peakIndex], PixelCount);
        return new CoveredCameraFeatures
        {
            BrightnessMean = brightnessMean,
            BackgroundMean = backgroundMean,
            DifferenceRatio = differenceRatio,
            ForegroundRatio = foregroundRatio
        };
    }

    protected override bool IsTampered(DetectionResultBase values)
    {
        bool covered = false;
        if (values is CoveredCameraFeatures features)
        {
            float brightnessMean = features.BrightnessMean;
            float backgroundMean = features.BackgroundMean;
            float differenceRatio = features.DifferenceRatio;
            float foregroundRatio = features.ForegroundRatio;
            // All three tests must hold: the frame level exceeds five times the background at the
            // same bin, the low-difference share is under 0.6, and the peak share is over 0.2. For
            // example, means of 30 and 5 pass the first test because 30 > 25, but 20 and 5 fail
            // it. Any other result type is reported as not covered.
            covered = (brightnessMean > BrightnessFactor * backgroundMean && differenceRatio < MaxDifferenceRatio && foregroundRatio > MinForegroundRatio);
        }

        return covered;
    }

    protected override TamperingType ToTamperingType(bool detectionEvent)
    {
        if (!detectionEvent)
        {
            return TamperingType.None;
        }

        return TamperingType.CameraCovered;
    }

    /// <summary>
    /// Reduces the frame to a dark-pixel level and writes it into the state as Current, then
    /// advances the extrapolation; the new state's Curvature becomes SmoothedScore.
    /// </summary>
    protected DetectionResultBase UpdateFrameFeatures(byte[] buffer,
        float[,] processingMask, BackgroundImage backgroundImage)
    {
        int[] histogram = BuildHistogram(buffer, "Brightness", 51, PixelCount);
        _frameCount++;
        float level = ComputeLowBrightnessLevel(histogram);
        _currentState.Current = level;
        _nextState = ComputeExtrapolation(_currentState);
        _currentState = _nextState;
        return new CoveredCameraFeatures
        {
            SmoothedScore = _currentState.Curvature
        };
    }

    /// <summary>
    /// Expects features from UpdateFrameFeatures; any other result type makes the cast yield null,
    /// and reading the field then throws.
    /// </summary>
    protected bool IsBrightnessAboveLimit(DetectionResultBase values)
    {
        return (values as CoveredCameraFeatures).SmoothedScore > BrightnessLimit;
    }

    private float ComputeLowBrightnessLevel(int[] blockData)
    {
        // By operator precedence only the third bin is divided by three: bins 30, 20 and 9 give 30
        // + 20 + 3 = 53.
        return blockData[0] + blockData[1] + (float) blockData[2] / 3f;
    }
}
