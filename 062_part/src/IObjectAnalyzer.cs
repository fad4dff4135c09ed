/*
 * Object analyzer contract that detects and evaluates objects against a motion analyzer, learns,
 * and reports minimum height.
 */
using System.Collections.Generic;

public interface IObjectAnalyzer
	{
		List<DetectedObject> Detect(IMotionAnalyzer p0, int p1, int p2);

		int Evaluate(IMotionAnalyzer p0, int p1, int p2, double p3, out double p4, List<ObjectHandle> p5);

		void Learn(IMotionAnalyzer p0);

		double GetMinObjHeight();
	}
