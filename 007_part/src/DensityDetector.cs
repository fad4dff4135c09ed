/*
 * Estimates people per zone by summing a perspective weight over each frame pixel in the zone
 * whose motion-map cell is non-zero, then scaling by a coefficient and dividing by the weight of
 * the bottom row. It starts out not ready. The plugin passes it the merged count of the other
 * detectors, and StartPreCalculations fits the perspective exponent and rescales the coefficient
 * until its own count stays within 30% of that reference on four calibrations in a row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Gardalor.Analysis;
using CrowdCounter.Common;
using ImageData = Gardalor.ImageData;
using Size = System.Drawing.Size;

public class DensityDetector : CrowdDetector
{
    const int widthOfLines = 4;
    const int objMergeSensityvePixels = 5;
    /// <summary>
    /// Largest relative difference from the reference that still counts as a stable calibration.
    /// </summary>
    const double thresholdToSwitchToCnn = 0.3;
    const double incCoef = 1.3;
    const double _rectDiVExpo = -1;

	double maxObjInTheFrontSize;
    double objResizingCoefficient = 9;
	/// <summary>
	/// Exponent applied to the mapped row height in fObjInTheFrontSize; -1 until GetDistorsionCoef
	/// finds a value, and again whenever it cannot.
	/// </summary>
	private double _distorsionCoef = _rectDiVExpo;

	int stableFramesInRow = 0;

    public DensityDetector()
    {
		isReady = false;
    }

    public override void UpdatePreCalc(ImageData frame, MotionMap motionMap, List<DetectZoneDef> detectionAreas,
		PerspectiveMapper perspectiveProvider)
    {
	    
	}

    public override int[] CalcResult(ImageData frame, MotionMap motionMap, List<DetectZoneDef> detectionAreas,
		PerspectiveMapper perspectiveProvider, CrowdCounterMode mode, CrowdCounterSettings alertSettings)
	{
		// Не учитываем неподвижные объекты вообще
		// Историю не вытаскиваем
		int h = frame.Height;
		// Recomputed on each call so the divisor follows the current exponent; it is the weight of
		// the last frame row.
		maxObjInTheFrontSize = fObjInTheFrontSize(h - 1, h, perspectiveProvider);
		int[] result = new int[detectionAreas.Count];

		List<System.Drawing.Rectangle> drawRects = new List<System.Drawing.Rectangle>(detectionAreas.Count);
		foreach (DetectZoneDef zone in detectionAreas)
		{
			Rect zoneRect = zone.Zone;
			Rectangle rect = DetectionZoneRect(zoneRect, new Size(frame.Width, frame.Height));
			drawRects.Add(rect);
		}

		ZonePixelIndex divider = new ZonePixelIndex(frame);
		for (int i = 0; i < drawRects.Count; i++)
		{
			Rectangle detectRect = drawRects[i];
			var zoneResult = DetectionAreaCount(divider, new Size(frame.Width, frame.Height), detectRect, motionMap, perspectiveProvider);
			result[i] = zoneResult;
		}
		return result;
    }

    public override int PrecalcRecalcFrequencyRatio => 3;

    public override void StartPreCalculations(ImageData frame, MotionMap motionMap,
		List<DetectZoneDef> detectionAreas, PerspectiveMapper perspectiveProvider, int estimatedResult, CrowdCounterMode mode)
    {
		if(isReady) return;
		// A reference below five is skipped, which also keeps the relative difference below from
		// dividing by zero.
		if (estimatedResult < 5) return;
		_distorsionCoef = GetDistorsionCoef(frame, perspectiveProvider);
		int[] result = this.CalcResult(frame, motionMap, detectionAreas, perspectiveProvider, CrowdCounterMode.FullPixelsInBoxDetect, null);

		int resultSumForFrame = 0;
		foreach (var i in result)
			resultSumForFrame += i;


		// When no moving pixels are counted, the coefficient grows by 30% (9 becomes 11.7) and the
		// stable streak is left unchanged.
		if (resultSumForFrame == 0)
		{
			objResizingCoefficient *= incCoef;
			return;
		}

		// A reference of 20 and an own sum of 16 give 0.2, a stable calibration; a reference of 20
		// and a sum of 10 give 0.5, which resets the streak and doubles the coefficient, for
		// example from 9 to 18.
		double sysDiff = Math.Abs(estimatedResult - resultSumForFrame);
		double sysRelDiff = sysDiff / estimatedResult;
		
		if (sysRelDiff < thresholdToSwitchToCnn)
		{
			stableFramesInRow++;
			// Becomes ready only when the streak reaches exactly four in FullPixelsInBoxDetect
			// mode.
			if(stableFramesInRow == 4 && mode == CrowdCounterMode.FullPixelsInBoxDetect)
				isReady = true;
		}
		else
		{
			stableFramesInRow = 0;
			objResizingCoefficient *= (double)estimatedResult / (double)resultSumForFrame;
		}
	}

    /// <summary>
    /// Measures a band of mapped height at the bottom row and another at the middle row, counts the
    /// pixel indices each band yields, and returns the exponent e with countRatio^e = heightRatio.
    /// When the bottom band is shorter, raw counts are compared; otherwise counts per unit of
    /// height are compared. For example, heights 40 and 20 with a per-height ratio of 0.25 give ln
    /// 2 / ln 0.25 = -0.5. Zero or equal measurements return -1.
    /// </summary>
    private double GetDistorsionCoef(ImageData frame, PerspectiveMapper perspectiveProvider)
    {
	    var divider = new ZonePixelIndex(frame);

	    int frameBottom = frame.Height;
	    int frameHeight = frame.Height;
	    int measureOnLineFromBorder = frameBottom - 1;
	    int borderLineSize = (int)
		    perspectiveProvider.HeightOnLine(frameBottom, measureOnLineFromBorder, 0);
	    if (borderLineSize <= 0) return _rectDiVExpo;
	    var bottomRect = new Rectangle(0, measureOnLineFromBorder, frame.Width, borderLineSize);
	    var someList = divider.FromRectToInterator(bottomRect);
	    int bottomLinePixels = someList.Count;

	    int midFrame = frameBottom / 2;
	    int midFrameHeight = (int)
		    perspectiveProvider.HeightOnLine(frameBottom, midFrame, 0);
	    if (midFrameHeight <= 0) return _rectDiVExpo;
	    var midFrameRect = new Rectangle(0, midFrame, frame.Width, midFrameHeight);
	    someList = divider.FromRectToInterator(midFrameRect);
	    int midFramePixels = someList.Count;

	    if (!(bottomLinePixels != 0 && midFramePixels != 0 && borderLineSize != midFrameHeight) ||
	        bottomLinePixels == midFramePixels) return _rectDiVExpo;

	    double firstNum, secondNum;
	    var isControlNumIsBigger = borderLineSize < midFrameHeight;
	    if (isControlNumIsBigger)
	    {
		    firstNum = bottomLinePixels;
		    secondNum = midFramePixels;
	    }
	    else
	    {
		    firstNum = (double)bottomLinePixels / (double)borderLineSize;
		    secondNum = (double)midFramePixels / (double)midFrameHeight;
	    }

	    var kForPow = firstNum / secondNum;
	    var deformCoeff = (double)borderLineSize / midFrameHeight;
	    var peoplePerceptionDeformationCoefficient = Math.Log(deformCoeff) / Math.Log(kForPow);
	    return peoplePerceptionDeformationCoefficient;
	}


	private int DetectionAreaCount(ZonePixelIndex divider, Size sizeOfFrame, Rectangle detectRect,
		MotionMap currentMotionMap, PerspectiveMapper perspectiveProvider)
	{		
		int sizeOfTangentX = sizeOfFrame.Width;

		var interator = divider.FromRectToInterator(detectRect);
		double finalResult = 0;
		short[,] twoDimArray = currentMotionMap.motionObjectMap;

		// Frame pixels per motion-map cell, used for both axes; the map must not be wider than the
		// frame, or this is zero. A 640-wide frame with a 160-wide map gives 4, so pixel (100, 50)
		// reads cell [12, 25].
		int xMap = sizeOfTangentX / currentMotionMap.Width;
		foreach (int i in interator)
		{
			// Indices are decoded row-major, with the frame width as the stride.
			int yAx = i / sizeOfTangentX;
			int xAx = i % sizeOfTangentX;
			int yMap = yAx / xMap;
			int xMap_1 = xAx / xMap;
			if (twoDimArray[yMap, xMap_1] == 0)
				continue;
			double sizeCoefficient =  fObjInTheFrontSize(yAx, sizeOfFrame.Height, perspectiveProvider);
			finalResult += sizeCoefficient;
		}
		return (int)((objResizingCoefficient * finalResult) / maxObjInTheFrontSize);
	}


	private double fObjInTheFrontSize(double heightMod, double areaHeight, PerspectiveMapper perspectiveProvider)
	{
		double checkLineHeight = perspectiveProvider.HeightOnLine(areaHeight, heightMod, 0);
		// Rows mapped to a height of 1 or less weigh 1; otherwise the weight is the height raised
		// to the exponent, so height 20 with exponent -1 gives 0.05.
		if (checkLineHeight <= 1) return 1;
			double inv = Math.Pow(checkLineHeight, _distorsionCoef);
			return inv;
	}

	
}
