/*
 * Describes each interior pixel of a row-major 8-bit image by its eight neighbour differences and
 * compares such descriptors by a scaled Euclidean distance. Every match test goes through
 * IsWithinDistance. The contour tests check a descriptor against recent history, older history and
 * a background set. NormalizeBlocks rescales a flat descriptor grid in place, block by block.
 */
using System.Linq;
using System;

public static class ContourAnalysis
{
	/// <summary>
	/// Stores each neighbour minus the centre, clockwise from the top, reading index y * width + x;
	/// byte subtraction runs in int, so values lie in -255..255. Keep x in 1..width-2 and y in
	/// 1..height-2: on the first or last row the index leaves the array, and on the first or last
	/// column the side neighbours come from the adjacent row.
	/// </summary>
	public static NeighbourDescriptor ComputeNeighbourDifferences (byte[] pixels, int x, int y, int width, int height)
	{
		NeighbourDescriptor descriptor = new NeighbourDescriptor {
			Values = new double[8]
		};
		byte center = pixels [y * width + x];
		byte top = pixels [(y - 1) * width + x];
		byte topRight = pixels [(y - 1) * width + x + 1];
		byte right = pixels [y * width + x + 1];
		byte bottomRight = pixels [(y + 1) * width + x + 1];
		byte bottom = pixels [(y + 1) * width + x];
		byte bottomLeft = pixels [(y + 1) * width + x - 1];
		byte left = pixels [y * width + x - 1];
		byte topLeft = pixels [(y - 1) * width + x - 1];
		descriptor.Values [0] = top - center;
		descriptor.Values [1] = topRight - center;
		descriptor.Values [2] = right - center;
		descriptor.Values [3] = bottomRight - center;
		descriptor.Values [4] = bottom - center;
		descriptor.Values [5] = bottomLeft - center;
		descriptor.Values [6] = left - center;
		descriptor.Values [7] = topLeft - center;
		return descriptor;
	}

	/// <summary>
	/// Sums descriptors over a size-by-size window reaching up and left from (x, y), skipping
	/// positions within one pixel of the border. For example, size 2 at (1, 1) keeps only (1, 1)
	/// and returns that descriptor.
	/// </summary>
	public static NeighbourDescriptor ComputeAverageDescriptor (byte[] pixels, int x, int y, int width, int height, int size)
	{
		NeighbourDescriptor average = new NeighbourDescriptor {
			Values = new double[8]
		};
		int count = 0;
		for (int dy = 0; dy < size; dy++) {
			int row = y - dy;
			if (row < 1 || row >= height - 1) {
				continue;
			}
			for (int dx = 0; dx < size; dx++) {
				int column = x - dx;
				if (column < 1 || column >= width - 1) {
					continue;
				}
				count++;
				NeighbourDescriptor sample = ComputeNeighbourDifferences (pixels, column, row, width, height);
				for (int v = 0; v < average.Values.Length; v++) {
					average.Values [v] += sample.Values [v];
				}
			}
		}
		// One sample already is its own average; with none, every value stays 0.
		if (count <= 1) {
			return average;
		}
		for (int v = 0; v < average.Values.Length; v++) {
			average.Values [v] = average.Values [v] / count;
		}
		return average;
	}

	/// <summary>
	/// Takes the square root of the summed squared differences and divides by the first array's
	/// length. With eight values all differing by 3, sqrt(72) / 8 is about 1.06, which passes 1.2.
	/// Null Values on either side gives false.
	/// </summary>
	public static bool IsWithinDistance (NeighbourDescriptor first, NeighbourDescriptor second, double threshold)
	{
		DistanceCapture capture = new DistanceCapture ();
		capture.Other = second;
		if (first.Values == null || capture.Other.Values == null) {
			return false;
		}
		double sum = first.Values.Select (new Func<double, int, double> (capture.SquaredDifference)).Sum ();
		return Math.Sqrt (sum) / first.Values.Length < threshold;
	}

	/// <summary>
	/// Compares against the patch at index in a flat grid of rows stride long, and its eight grid
	/// neighbours; one match is enough.
	/// </summary>
	public static bool IsNearSimilarPatch (NeighbourDescriptor descriptor, NeighbourDescriptor[] patches, int index, int stride, double threshold)
	{
		SimilarityCapture capture = new SimilarityCapture ();
		capture.Source = descriptor;
		capture.Threshold = threshold;
		int length = patches.Length;
		NeighbourDescriptor current = patches [index];
		// Near either end of the array only the centre patch is compared, so neighbour reads stay
		// inside it.
		if (index - stride - 1 < 0 || index + stride + 1 >= length) {
			return IsWithinDistance (capture.Source, current, capture.Threshold);
		}
		NeighbourDescriptor[] neighbourhood = new NeighbourDescriptor[] {
			current,
			patches [index + 1],
			patches [index - 1],
			patches [index + stride],
			patches [index - stride],
			patches [index - stride + 1],
			patches [index - stride - 1],
			patches [index + stride + 1],
			patches [index + stride - 1]
		};
		return neighbourhood.Any (new Func<NeighbourDescriptor, bool> (capture.IsSimilarTo));
	}

	/// <summary>
	/// All three tests must hold. Within history[0..recentCount) more than minRecentRatio must
	/// match at 1.2, the last at or after (1 - recencyRatio) * recentCount, e.g. index 7 or later
	/// for 10 entries and 0.3. Older entries must match at 2 less often than maxOlderRatio, and
	/// under 1% of background at 2.
	/// </summary>
	public static bool IsContourMatch (NeighbourDescriptor descriptor, NeighbourDescriptor[] history, NeighbourDescriptor[] background, int recentCount, double minRecentRatio, double maxOlderRatio, double recencyRatio)
	{
		CenterCapture capture = new CenterCapture ();
		capture.Center = descriptor;
		bool recentMatch = false;
		bool olderRare = false;
		bool backgroundRare = false;
		int matches = 0;
		int lastMatch = 0;
		for (int r = 0; r < recentCount; r++) {
			if (IsWithinDistance (capture.Center, history [r], 1.2)) {
				matches++;
				lastMatch = r;
			}
		}
		// A 0/0 ratio, from recentCount 0 here or no older entries below, is NaN and fails its
		// test.
		if ((double)matches / recentCount > minRecentRatio && lastMatch >= (1d - recencyRatio) * recentCount) {
			recentMatch = true;
		}
		matches = 0;
		for (int s = recentCount; s < history.Length; s++) {
			if (IsWithinDistance (capture.Center, history [s], 2d)) {
				matches++;
			}
		}
		if ((double)matches / (history.Length - recentCount) < maxOlderRatio) {
			olderRare = true;
		}
		matches = background.Count (new Func<NeighbourDescriptor, bool> (capture.IsCloseToCenter));
		// An empty background counts as rare, which also avoids dividing by zero.
		if (background.Length == 0) {
			backgroundRare = true;
		}
		else if ((double)matches / background.Length < 0.01) {
			backgroundRare = true;
		}
		return olderRare & recentMatch & backgroundRare;
	}

	/// <summary>
	/// Same tests as IsContourMatch, but each entry is a whole descriptor grid compared through
	/// IsNearSimilarPatch at index and stride, so a match in any neighbouring cell counts.
	/// </summary>
	public static bool IsContourMatchGrid (NeighbourDescriptor descriptor, NeighbourDescriptor[][] history, NeighbourDescriptor[][] background, int recentCount, double minRecentRatio, double maxOlderRatio, double recencyRatio, int stride, int index)
	{
		bool recentMatch = false;
		bool olderRare = false;
		bool backgroundRare = false;
		int matches = 0;
		int lastMatch = 0;
		for (int s = 0; s < recentCount; s++) {
			if (IsNearSimilarPatch (descriptor, history [s], index, stride, 1.2)) {
				matches++;
				lastMatch = s;
			}
		}
		if ((double)matches / recentCount > minRecentRatio && lastMatch >= (1d - recencyRatio) * recentCount) {
			recentMatch = true;
		}
		matches = 0;
		for (int t = recentCount; t < history.Length; t++) {
			if (IsNearSimilarPatch (descriptor, history [t], index, stride, 2d)) {
				matches++;
			}
		}
		if ((double)matches / (history.Length - recentCount) < maxOlderRatio) {
			olderRare = true;
		}
		matches = 0;
		for (int u = 0; u < background.Length; u++) {
			if (IsNearSimilarPatch (descriptor, background [u], index, stride, 2d)) {
				matches++;
			}
		}
		if (background.Length == 0) {
			backgroundRare = true;
		}
		else if ((double)matches / background.Length < 0.01) {
			backgroundRare = true;
		}
		return olderRare & recentMatch & backgroundRare;
	}

	/// <summary>
	/// Values must hold at least eight entries; only the first eight are checked.
	/// </summary>
	public static bool IsWithinAmplitude (NeighbourDescriptor descriptor, double limit)
	{
		double maximum = 0d;
		for (int v = 0; v < 8; v++) {
			double magnitude = Math.Abs (descriptor.Values [v]);
			if (magnitude > maximum) {
				maximum = magnitude;
			}
		}
		return maximum <= limit;
	}

	/// <summary>
	/// Centres lie step = blockSize / 4 apart (2 for 9), with a step-wide margin. For width 10 and
	/// 100 descriptors they fall on rows and columns 2, 4 and 6. Spans overlap, so a descriptor can
	/// be divided several times and results depend on this order.
	/// </summary>
	public static void NormalizeBlocks (NeighbourDescriptor[] descriptors, int width, int blockSize = 9)
	{
		int step = blockSize / 4;
		for (int row = step; row < descriptors.Length / width - step; row += step) {
			int rowStart = width * row;
			for (int index = rowStart + step; index < rowStart + width - step; index += step) {
				NormalizeBlock (descriptors, index, width, step);
			}
		}
	}

	public static double ComputeBlockNorm (NeighbourDescriptor[] descriptors, int center, int width, int radius)
	{
		double sum = 0d;
		double bias = 1d;
		// The span is one contiguous flat index range, so it takes in whole rows between its ends;
		// null Values are skipped.
		for (int i = center - radius - width * radius; i < center + radius + width * radius; i++) {
			if (descriptors [i].Values != null) {
				sum += descriptors [i].Values.Sum (value => Math.Pow (value, 2d));
			}
		}
		// Adding bias squared keeps the norm at least 1, so dividing never fails or enlarges a
		// value.
		return Math.Sqrt (sum + Math.Pow (bias, 2d));
	}

	public static void NormalizeBlock (NeighbourDescriptor[] descriptors, int center, int width, int radius)
	{
		// One norm is taken before dividing, so the whole span shares one factor.
		double norm = ComputeBlockNorm (descriptors, center, width, radius);
		for (int i = center - radius - width * radius; i < center + radius + width * radius; i++) {
			if (descriptors [i].Values != null) {
				for (int v = 0; v < descriptors [i].Values.Length; v++) {
					descriptors [i].Values [v] /= norm;
				}
			}
		}
	}

	/// <summary>
	/// Carries the second descriptor into the indexed Select delegate, pairing equal positions.
	/// </summary>
	private sealed class DistanceCapture
	{
		public NeighbourDescriptor Other;

		public DistanceCapture ()
		{
		}

		internal double SquaredDifference (double value, int index)
		{
			return (value - Other.Values [index]) * (value - Other.Values [index]);
		}
	}

	private sealed class SimilarityCapture
	{
		public NeighbourDescriptor Source;

		public double Threshold;

		public SimilarityCapture ()
		{
		}

		internal bool IsSimilarTo (NeighbourDescriptor candidate)
		{
			return ContourAnalysis.IsWithinDistance (Source, candidate, Threshold);
		}
	}

	private sealed class CenterCapture
	{
		public NeighbourDescriptor Center;

		public CenterCapture ()
		{
		}

		internal bool IsCloseToCenter (NeighbourDescriptor candidate)
		{
			return ContourAnalysis.IsWithinDistance (Center, candidate, 2d);
		}
	}
}
