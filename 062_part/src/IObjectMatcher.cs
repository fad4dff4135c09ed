/// <summary>
/// Matcher contract: distance to a match state, ref-updating match attempts, three weights.
/// </summary>
public interface IObjectMatcher
	{
		double GetDistance(ObjectHandle p0, MatchState p1);

		bool TryMatch(TrackSource p0, ObjectHandle p1, ref MatchState p2, bool p3);

		void GetWeights(out double p0, out double p1, out double p2);
	}
