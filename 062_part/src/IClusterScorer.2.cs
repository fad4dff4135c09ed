/// <summary>
/// Contract for scoring objects against clusters and reporting two costs and a threshold.
/// </summary>
public interface IClusterScorer
{
	double ComputeScore(ObjectRef i, ScoreValue excludeJ);
	bool TryComputeScore(ClusterSource k, ObjectRef i, ref ScoreValue j, bool excludeJ);
	void GetCosts(out double c0, out double c1, out double threshold);
}
