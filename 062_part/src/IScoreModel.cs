/// <summary>
/// Scores items against a state, tries to assign items to regions with an optional force flag, and
/// reports three thresholds.
/// </summary>
public interface IScoreModel
{
	double ComputeScore(ClusterItem item, ScoreState state);

	bool TryAssign(ImageRegion region, ClusterItem item, ref ScoreState state, bool force);

	void GetThresholds(out double low, out double middle, out double high);
}
