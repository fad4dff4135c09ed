/*
 * Flags camera movement when many pixels differ from the background by a similar amount. The
 * absolute per-pixel difference between frame and background is binned into 51 bins, and the
 * largest bin from bin 2 up is found. A share above 0.6 of all pixels in that bin makes IsTampered
 * true, which ToTamperingType maps to CameraMoving.
 */
using Gardalor;
using Gardalor.Analysis;
using CommonTools;
using Tampering.Common;

internal class DifferenceDetector : TamperDetectorBase
{
    private const int LowerBound = 10;
    private const int UpperMargin = 10;
    private const int MaxValue = 100;
    private const float RatioThreshold = 0.6f;
    private const int HistogramBins = 51;

	protected override TamperDetectorBase.DetectionResultBase ComputeAnalysis(byte[] gray, Gardalor.Analysis.BackgroundImage background)
	{
		byte[] backgroundGray = GetBackgroundGray(background);
		int[] histogram = TamperDetectorBase.BuildHistogram(ComputeAbsDifference(gray, backgroundGray), "Difference", 51, PixelCount);
		// Starting at bin 2 skips differences of 0 to 10, which fall in bins 0 and 1 (10 * 50 /
		// 255 = 1).
		int peakIndex = TamperDetectorBase.FindPeakIndex(histogram, 2, 51);
		int peakCount = histogram[peakIndex];
		float ratio = ComputeRatio(peakCount, PixelCount);
		return new DifferenceDetector.DifferenceResult(){Ratio = ratio, PeakIndex = peakIndex, PeakCount = peakCount};
	}
	protected override bool IsTampered(TamperDetectorBase.DetectionResultBase result)
	{
		bool tampered = false;
		// A null result passes the cast and yields false; a result of another type throws.
		DifferenceDetector.DifferenceResult difference = (DifferenceDetector.DifferenceResult)result;
		if (difference != null)
		{
			float ratio = difference.Ratio;
			if (ratio > RatioThreshold)
			{
				tampered = true;
			}
		}
		return tampered;
	}

	protected override Tampering.Common.TamperingType ToTamperingType(bool tampered)
	{
		if (!tampered)
		{
			return Tampering.Common.TamperingType.None;
		}
		return Tampering.Common.TamperingType.CameraMoving;
	}
    public class DifferenceResult : TamperDetectorBase.DetectionResultBase
    {
        public float Ratio;
        public int PeakIndex;
        public int PeakCount;
    }

}
