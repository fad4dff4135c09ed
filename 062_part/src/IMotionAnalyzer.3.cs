/*
 * Disposable analyzer that accepts pushed motion records and detects clusters from an image and
 * motion map, also returning a result image.
 */
using System;
using System.Collections.Generic;
public interface IMotionAnalyzer : IDisposable
{
	void PushRecord(MotionRecord record);
	List<Cluster> DetectClusters(Gardalor.ImageData image, Gardalor.Analysis.MotionMap map, out Gardalor.ImageData resultImage);
}
