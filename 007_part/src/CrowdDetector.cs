/*
 * Base for the per-zone counters the plugin runs each pass: UpdatePreCalc is called first,
 * CalcResult only while IsReady holds, and StartPreCalculations only on detectors that are not
 * ready, on passes that are multiples of PrecalcRecalcFrequencyRatio.
 */
using System.Collections.Generic;
using System.Drawing;
using Gardalor.Analysis;
using CrowdCounter.Common;
using ImageData = Gardalor.ImageData;
using Rect = System.Windows.Rect;

public abstract class CrowdDetector
{
	protected bool isReady;

	public abstract int[] CalcResult(ImageData frame, MotionMap motionMap, List<DetectZoneDef> detectionAreas,
		PerspectiveMapper perspectiveProvider, CrowdCounterMode mode, CrowdCounterSettings alertSettings);

	public abstract int PrecalcRecalcFrequencyRatio { get; }


	public abstract void StartPreCalculations(ImageData frame, MotionMap motionMap,
		List<DetectZoneDef> detectionAreas, PerspectiveMapper perspectiveProvider, int estimatedResult,
		CrowdCounterMode mode);



	public abstract void UpdatePreCalc(ImageData frame, MotionMap motionMap,
		List<DetectZoneDef> detectionAreas, PerspectiveMapper perspectiveProvider);
	public bool IsReady => isReady;

	/// <summary>
	/// Converts a zone given as fractions of the frame into pixels, truncating: X 0.25 and Width
	/// 0.5 on a 640-wide frame give x 160 and width 320.
	/// </summary>
	protected Rectangle DetectionZoneRect(Rect zoneRelList, Size frameSize)
	{
		return new Rectangle((int)(zoneRelList.X * frameSize.Width), 
			(int)(zoneRelList.Y * frameSize.Height),
			(int)(zoneRelList.Width * frameSize.Width), 
				(int)(zoneRelList.Height * frameSize.Height));
	}
}
