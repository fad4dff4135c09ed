/// <summary>
/// Pairs an object handle with its numeric score.
/// </summary>
public struct ScoredItem
	{
		public ObjectHandle Handle;

		public double Score;
	}
