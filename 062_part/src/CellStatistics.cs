/// <summary>
/// Groups per-element mean and variance arrays with a sample count and a size.
/// </summary>
public struct CellStatistics
	{
		public double[] Means;

		public double[] Variances;

		public int SampleCount;

		public int Size;
	}
