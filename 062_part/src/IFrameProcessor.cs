/*
 * Disposable frame processor configured by Initialize; ProcessFrame returns detected objects and
 * also outputs an image.
 */
using Gardalor;
using Gardalor.Analysis;
using System;
using System.Collections.Generic;

public interface IFrameProcessor : IDisposable
	{
		void Initialize(AnalysisConfig p0);

		List<DetectedObject> ProcessFrame(ImageData p0, MotionMap p1, out ImageData p2);
	}
