/*
 * Contract for analyzers that find clusters in an image buffer, score it against a threshold,
 * reset from a buffer and report a minimum object height.
 */
using System.Collections.Generic;
public interface IClusterAnalyzer
{
	List<Cluster> FindClusters(IImageBuffer buffer, int width, int height);

	int Evaluate(IImageBuffer buffer, int width, int height, double threshold, out double score, List<ClusterItem> items);

	void Reset(IImageBuffer buffer);

	double GetMinObjectHeight();
}
