using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor.Analysis;
using CrowdCounter.Common;
using ImageData = Gardalor.ImageData;

/// <summary>
/// The crowd counter's neural-net detector. Its net (the model files in the plug-in's "cc" folder and the engine
/// that runs them) is outside code that the repository does not hold: without it this detector never becomes ready,
/// so the analyst counts with its other detectors.
/// </summary>
public class CountStore : CrowdDetector
{
	private readonly string _modelFolder;

	public CountStore(string modelFolder)
	{
		_modelFolder = modelFolder;
		isReady = false;
		if (!Directory.Exists(modelFolder) || !Directory.EnumerateFiles(modelFolder).Any())
			HostEnvironment.GetLogger()?.LogInfo("CrowdCounter: no counting net in " + modelFolder);
	}

	public override int PrecalcRecalcFrequencyRatio => 1;

	public override int[] CalcResult(ImageData frame, MotionMap motionMap, List<DetectZoneDef> detectionAreas,
		PerspectiveMapper perspectiveProvider, CrowdCounterMode mode, CrowdCounterSettings alertSettings)
	{
		return new int[detectionAreas.Count];
	}

	public override void StartPreCalculations(ImageData frame, MotionMap motionMap, List<DetectZoneDef> detectionAreas,
		PerspectiveMapper perspectiveProvider, int estimatedResult, CrowdCounterMode mode)
	{
	}

	public override void UpdatePreCalc(ImageData frame, MotionMap motionMap, List<DetectZoneDef> detectionAreas,
		PerspectiveMapper perspectiveProvider)
	{
	}
}
