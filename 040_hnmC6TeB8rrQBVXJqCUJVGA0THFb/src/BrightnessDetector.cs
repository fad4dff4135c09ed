/*
 * Flags a lightening tamper when the frame's brightest gray levels pile up far more than the
 * background's do. ComputeAnalysis builds 51-bin histograms of frame and background and takes the
 * largest bright bin of each. IsTampered then compares the two peak counts and the frame peak's
 * share of pixels, and the base class's Detect drives these steps. ComputeBrightnessProfile keeps
 * its own history of peak counts in the two ExtrapolationState fields, so its output depends on
 * how often it is called.
 */
using CommonTools;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Interfaces;
using Tampering.Common;

public class BrightnessDetector : TamperDetectorBase
{

	#region Fields

	private const float PeakFactor = 5f;
	private const float RatioThreshold = 0.3f;
	private const float SlopeThreshold = 2.5f;
	private const float SlopeFactor = 0.5f;
	private const float CurvatureThreshold = 5f;

	#endregion Fields








	#region Constructor

	public BrightnessDetector()
	{
	}

	#endregion Constructor








	#region Methods

	protected override TamperDetectorBase.DetectionResultBase ComputeAnalysis(byte[] gray, Gardalor.Analysis.BackgroundImage background)
	{
		// Converting the background first resets PixelCount to the background's size, and the
		// frame histogram below uses that count, so frame and background need the same dimensions.
		byte[] backgroundGray = GetBackgroundGray(background);
		int[] histogram = TamperDetectorBase.BuildHistogram(gray, "Brightness", 51, PixelCount);
		int[] backgroundHistogram = TamperDetectorBase.BuildHistogram(backgroundGray, "Background", 51, PixelCount);
		// Bins 40 to 50 cover gray values 204 and above, since 204 * 50 / 255 = 40; on ties the
		// lower bin wins.
		int peakIndex = TamperDetectorBase.FindPeakIndex(histogram, 40, 51);
		int backgroundPeakIndex = TamperDetectorBase.FindPeakIndex(backgroundHistogram, 40, 51);
		int peakCount = histogram[peakIndex];
		int backgroundPeakCount = backgroundHistogram[backgroundPeakIndex];
		float peakRatio = ComputeRatio(peakCount, PixelCount);
		return new BrightnessDetector.BrightnessResult(){PeakCount = peakCount, BackgroundPeakCount = backgroundPeakCount, PeakRatio = peakRatio};
	}

	protected override bool IsTampered(TamperDetectorBase.DetectionResultBase result)
	{
		bool tampered = false;
		BrightnessDetector.BrightnessResult brightness = (BrightnessDetector.BrightnessResult)result;
		if (brightness != null)
		{
			float peakCount = brightness.PeakCount;
			float backgroundPeakCount = brightness.BackgroundPeakCount;
			float peakRatio = brightness.PeakRatio;
			// Both conditions must hold: e.g. 30000 of 76800 pixels in the peak gives a ratio of
			// about 0.39, and a background peak of 5000 sets the limit at 25000, so this is true.
			tampered = peakCount > 5f * backgroundPeakCount && peakRatio > RatioThreshold;
		}
		return tampered;
	}

	protected override Tampering.Common.TamperingType ToTamperingType(bool tampered)
	{
		if (!tampered)
		{
			return Tampering.Common.TamperingType.None;
		}
		return Tampering.Common.TamperingType.Lightening;
	}

	protected bool IsPeakStrong(TamperDetectorBase.DetectionResultBase result)
	{
		// Reads Gradient, which only ComputeBrightnessProfile fills in; results from
		// ComputeAnalysis carry its default of zero.
		return (result as BrightnessDetector.BrightnessResult).Gradient.Curvature > 5f;
	}

	#endregion Methods




	#region Types

	public class BrightnessResult : TamperDetectorBase.DetectionResultBase
	{
		public BrightnessDetector.BrightnessGradient Gradient;
		public int PeakCount;
		public int BackgroundPeakCount;
		public float PeakRatio;
	}

	public struct BrightnessGradient
	{
		public float Slope;
		public float Curvature;
	}

	#endregion

	#region Local functions

	protected TamperDetectorBase.DetectionResultBase ComputeBrightnessProfile(byte[] gray, float[] profile, Gardalor.Analysis.BackgroundImage background)
	{
		int[] histogram = TamperDetectorBase.BuildHistogram(gray, "Brightness", 51, PixelCount);
		int peakCount = histogram[TamperDetectorBase.FindPeakIndex(histogram, 40, 51)];
		state.Current = peakCount;
		// Feeds this peak count into the stored history; Curvature stays zero until the value two
		// calls back is positive.
		nextState = ComputeExtrapolation(state);
		state = nextState;
		BrightnessDetector.BrightnessGradient gradient;
		gradient = default(BrightnessDetector.BrightnessGradient);
		gradient.Curvature = state.Curvature;
		// After the shift, Step holds the peak count from the previous call.
		gradient.Slope = state.Step;
		return new BrightnessDetector.BrightnessResult(){Gradient = gradient};
	}

	private TamperDetectorBase.ExtrapolationState state;
	private TamperDetectorBase.ExtrapolationState nextState;

	#endregion

}
