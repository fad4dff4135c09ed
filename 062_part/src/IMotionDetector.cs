/*
 * Disposable detector contract that attaches to a context and detects clusters in an image and
 * motion map, also returning a result image.
 */
using System;
using Gardalor.Analysis;
using Gardalor;
using System.Collections.Generic;

public interface IMotionDetector : IDisposable
{
	void Attach(DetectorContext context);
	List<ClusterResult> Detect(ImageData image, Gardalor.Analysis.MotionMap map, out Gardalor.ImageData result);
}
