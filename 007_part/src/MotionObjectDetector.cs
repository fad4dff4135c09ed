/*
 * Estimates people per zone directly from the motion objects and is ready from construction, so
 * the plugin only ever calls its CalcResult. Each zone's count is the sum, over every motion
 * object, of a share based on how much of the object's bounding box lies in the zone.
 */
using System.Collections.Generic;
using System.Windows;
using Gardalor.Analysis;
using CrowdCounter.Common;
using ImageData = Gardalor.ImageData;

public class MotionObjectDetector : CrowdDetector
{
	private const double peopleHeightInPixels = 0.1;

	public MotionObjectDetector()
	{
		isReady = true;
	}

	public override void UpdatePreCalc(ImageData frame, MotionMap motionMap,
		List<DetectZoneDef> detectionAreas, PerspectiveMapper perspectiveProvider)
	{
	}

	public override int[] CalcResult(ImageData frame, MotionMap motionMap, List<DetectZoneDef> detectionAreas,
		PerspectiveMapper browser, CrowdCounterMode mode, CrowdCounterSettings alertSettings)
	{
		// The reference height is 10% of the tallest overlap between any object's box and any zone
		// in motion-map units; it is never below 0.1, since the tallest overlap starts at 1.
		double maxHeight = MaxObHeight(motionMap, detectionAreas);
		double peopleHeight = maxHeight * peopleHeightInPixels;
		int[] result = new int[detectionAreas.Count];
		for (int i = 0; i < detectionAreas.Count; i++)
		{
			Rect detectionArea = detectionAreas[i].Zone;
			result[i] = PeopleCountFromMotionMap(motionMap, detectionArea, peopleHeight, browser, mode, alertSettings);
		}
		return result;
	}
	public override int PrecalcRecalcFrequencyRatio => -1;


	public override void StartPreCalculations(ImageData frame, MotionMap motionMap,
		List<DetectZoneDef> detectionAreas,
		PerspectiveMapper perspectiveProvider, int estimatedResult, CrowdCounterMode mode)
	{
	}

	#region напомощныефункцииsuppliesubroutines

	private static double MaxObHeight(MotionMap motionMap, List<DetectZoneDef> detectionAreas)
	{
		double maxHeight = 1; //счиаетсячтодетекционареанеможетбытьменьшеэтой высоты
		foreach (MotionObject ob in motionMap.motionObjects)
		{
			foreach (DetectZoneDef zone in detectionAreas)
			{
				Rect scaledRect = zone.Zone;
				// Zones are stored as fractions, so they are scaled to motion-map units before
				// intersecting; a box outside the zone gives Rect.Empty and is skipped.
				scaledRect.Scale(motionMap.Width, motionMap.Height);
				scaledRect.Intersect(MotionGeometry.BoundingBox(ob));
				if (scaledRect == Rect.Empty)
					continue;
				double intersectHeight = scaledRect.Height;
				if (intersectHeight > maxHeight)
					maxHeight = intersectHeight;
			}
		}
		return maxHeight;
	}


	private static int PeopleCountFromMotionMap(MotionMap motionMap, Rect detectionArea, double peopleHeight,
			PerspectiveMapper perspectiveValues, CrowdCounterMode mode, CrowdCounterSettings alertSettings)
	{
		int result = 0;

		Rect scaledRect = detectionArea;
		scaledRect.Scale(motionMap.Width, motionMap.Height);

		foreach (MotionObject ob in motionMap.motionObjects)
		{
			result += PeopleCountFromMotionObject(ob, scaledRect, peopleHeight, perspectiveValues);
		}
		return result;
	}

	private static int PeopleCountFromMotionObject(MotionObject ob, Rect intersector, double peopleHeight,
			PerspectiveMapper perspectiveValues)
	{
		int motionObjectPixelsHeight = ob.MapHeight;
		// ChooseBest's result divides the pixel count; a value of zero or less means this object
		// contributes no people.
		double controlHeight = perspectiveValues.ChooseBest(motionObjectPixelsHeight, ob.MaxY, peopleHeight);
		double twoPeopleHeight = controlHeight;
		if (twoPeopleHeight <= 0)
			return 0;
		Rect obBB = MotionGeometry.BoundingBox(ob);
		double objSquare = RectGeometry.SquareFromRect(obBB);
		if (objSquare < double.Epsilon) return 0;
		Rect obPart = obBB;
		obPart.Intersect(intersector);
		if (obPart == Rect.Empty) return 0;
		double partSquare = RectGeometry.SquareFromRect(obPart);
		// Object pixels are shared out by area, so a box that is half inside the zone contributes
		// half its pixels.
		double partPixCount = ob.ObjectPixelsCount * (partSquare / objSquare);
		double peoplePresence = partPixCount / twoPeopleHeight;
		// Fullness compares the object's pixels with its extent area, so for an object fully
		// inside the zone the estimate becomes 0.5 × extent area / height: 200 pixels, an extent
		// of 20 by 20 and a height of 10 give 200 / 10 × (0.5 / 0.5) = 20.
		double emptyspace = (ob.MaxX - ob.MinX) * (ob.MaxY - ob.MinY);
		double fullness = ob.ObjectPixelsCount / emptyspace;
		peoplePresence *= FullnessJam(fullness);
		// Any object that overlaps the zone counts as at least one person.
		return peoplePresence < 1 ? 1 : (int)peoplePresence;
	}

	private static double FullnessJam(double fullness)
	{
		return 0.5/fullness;
	}

	#endregion
}
