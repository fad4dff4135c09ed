/*
 * Contract for trackers that query clusters at a point, evaluate a point against a threshold,
 * reset, and report a minimum object height.
 */
using Gardalor.Analysis;
using Gardalor;
using System.Collections.Generic;
public interface IClusterTracker
{
	List<ClusterResult> Query(IMotionAnalyzer analyzer, int x, int y);
	int Evaluate(IMotionAnalyzer analyzer, int x, int y, double threshold, out double score, List<ObjectRef> objects);
	void Reset(IMotionAnalyzer analyzer);
	double GetMinObjHeight();
}
