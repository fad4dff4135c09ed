/*
 * Matches point sets by minimum total distance and links timestamped groups of targets into
 * trajectories. MatchPoints builds a distance matrix, pads it square, negates it and passes it to
 * HungarianAssignment, which maximizes the total; the answer is mapped back to one A2 index, or
 * -1, per A1 point. ChainTrajectories runs MatchPoints on each consecutive pair of groups and
 * extends trajectories unless a link is much faster than the trajectory's average. SplitByTimeGaps
 * cuts a target list where a timestamp gap is large relative to the shortest interval.
 */
using System;
using System.Collections.Generic;
using System.Windows;

/// <summary>
/// Represents Hungarian algorithm (H. Kuhn, 1955) for assignment problem
/// (https://ru.wikipedia.org/wiki/Венгерский_алгоритм)
/// and auxiliary functions for targets linking by timetable.
/// </summary>
public static class AssignmentUtils
{
	/// <summary>
	/// Reads only GetLength(0), so C must be square. It maximizes the sum of the chosen entries and
	/// returns p, with p[row] giving that row's column. The duals u and v keep u[r] + v[c] &gt;=
	/// C[r, c], and only pairs where equality holds to within 1e-8 can be matched.
	/// </summary>
	public static int[] HungarianAssignment(double[,] C)
	{
		int rowCount = C.GetLength(0);

		if (rowCount == 0)
			return new int[] { };

		double[] u = new double[rowCount];
		double[] v = new double[rowCount];
		int[] p = new int[rowCount];
		int[] way = new int[rowCount];
		int[] a = new int[rowCount];
		int[] b = new int[rowCount];
		int[] setJ = new int[rowCount];

		for (int row = 0; row < rowCount; ++row)
		{
			// Starting u at each row's maximum and v at zero satisfies every dual constraint from
			// the outset.
			u[row] = C[row, 0];

			for (int _c = 0; _c < rowCount; ++_c)
			{
				if (C[row, _c] > u[row])
					u[row] = C[row, _c];
			}

			v[row] = 0;
			p[row] = way[row] = -1;
		}

		// iteration counts matched rows and grows only after an augmentation, so after a dual
		// update the search restarts from the same root row.
		int iteration = 0;
		while (iteration < rowCount)
		{
			int total = 0;
			for (; p[total] != -1; ++total) ; // находим первую необработанную строку

			int i, j;
			for (j = 0; j < rowCount; ++j)
			{
				a[j] = b[j] = -1;
			}
			// a[row] is the column through which a row was reached (the root points to itself) and
			// b[col] is the row that reached a column; -1 means not visited.
			a[total] = total;

			int s = -1;
			int[] q = setJ;
			q[0] = total;
			int setJ_count = 1;
			while (setJ_count > 0)
			{
				// setJ is a stack of rows to expand. A tight, unvisited, free column ends the
				// search at s; a matched one pulls its row into the tree.
				int i_temp = q[--setJ_count];
				for (int _c = 0; _c < rowCount; ++_c)
				{
					if (Math.Abs(u[i_temp] + v[_c] - C[i_temp, _c]) < 1e-8 && b[_c] == -1)
					{
						if (way[_c] == -1)
						{
							s = _c;
							b[s] = i_temp;
							setJ_count = 0;
							break;
						}

						b[_c] = i_temp;
						a[way[_c]] = _c;

						q[setJ_count++] = way[_c];
					}
				}
			}

			// With no free column reachable, the smallest slack between a visited row and an
			// unvisited column is removed from visited rows' u and added to visited columns' v.
			// This keeps tree edges tight and makes a new edge tight.
			if (s == -1)
			{
				double min = double.MaxValue;
				for (j = 0; j < rowCount; ++j)
				{
					if (a[j] == -1) continue;

					for (i = 0; i < rowCount; ++i)
					{
						if (b[i] != -1) continue;

						double current = u[j] + v[i] - C[j, i];
						if (current >= min) continue;

						min = current;
					}
				}

				for (i = 0; i < rowCount; ++i)
				{
					if (a[i] != -1)
						u[i] -= min;

					if (b[i] != -1)
						v[i] += min;
				}
			}
			else
			{
				// Walks back from s to the root: each row on the path takes the column that
				// reached it, and s becomes the column that row came through.
				while (true)
				{
					int j_temp = b[s];

					p[j_temp] = s;
					way[s] = j_temp;

					if (j_temp == total)
						break;

					s = a[j_temp];
				}

				++iteration;
			}
		}

		return p;
	}

	/// <summary>
	/// result[i, j] is the Euclidean distance from rowPoints[i] to columnPoints[j]; both arrays must be
	/// non-empty.
	/// </summary>
	public static double[,] PairwiseDistances(Point[] rowPoints, Point[] columnPoints)
	{
		if (rowPoints == null || columnPoints == null || rowPoints.Length == 0 || columnPoints.Length == 0)
			throw new ArgumentException("Нулевое количество точек");

		int l1 = rowPoints.Length;
		int l2 = columnPoints.Length;

		double[,] result = new double[l1, l2];
		for (int i = 0; i < l1; ++i)
			for (int j = 0; j < l2; ++j)
				result[i, j] = (columnPoints[j] - rowPoints[i]).Length;

		return result;
	}

	/// <summary>
	/// Pads the short dimension with double.MaxValue / (length + 1), so a sum of one entry per row
	/// stays finite; e.g. 2x3 becomes 3x3 with row 2 filled. A square input is returned as the same
	/// instance.
	/// </summary>
	public static double[,] PadToSquare(double[,] matrix)
	{
		if (matrix == null || matrix.GetLength(0) == 0 || matrix.GetLength(1) == 0)
			throw new ArgumentException("Нулевая матрица");

		int length1 = matrix.GetLength(0);
		int length2 = matrix.GetLength(1);

		if (length2 == length1)
			return matrix;

		int length = Math.Max(length2, length1);
		double maxValue = double.MaxValue / (length + 1);

		double[,] result = new double[length, length];
		for (int i = 0; i < length1; ++i)
			for (int j = 0; j < length2; ++j)
				result[i, j] = matrix[i, j];

		if (length > length1)
			for (int i = length1; i < length; ++i)
				for (int j = 0; j < length2; ++j)
					result[i, j] = maxValue;
		else
			for (int i = 0; i < length1; ++i)
				for (int j = length2; j < length; ++j)
					result[i, j] = maxValue;

		return result;
	}

	private static int[] CreateAssignmentsArray(int length)
	{
		int[] result = new int[length];
		for (int i = 0; i < length; ++i)
			result[i] = -1;

		return result;
	}

	/// <summary>
	/// Returns a negated copy, so HungarianAssignment's maximization yields the minimum total
	/// distance; padding becomes large negatives.
	/// </summary>
	private static double[,] Swap(double[,] matrix)
	{
		int n1 = matrix.GetLength(0);
		int n2 = matrix.GetLength(1);

		double[,] result = new double[n1, n2];
		for (int i = 0; i < n1; ++i)
			for (int j = 0; j < n2; ++j)
				result[i, j] = -matrix[i, j];

		return result;

	}

	/// <summary>
	/// The shorter array always supplies the rows, so padding is added as rows and one entry per A1
	/// point comes back.
	/// </summary>
	public static int[] MatchPoints(Point[] A1, Point[] A2)
	{
		if (A1 == null || A2 == null || A1.Length == 0 || A2.Length == 0)
			throw new ArgumentException("Нулевое количество точек");

		int n1 = A1.Length;
		int n2 = A2.Length;

		int sizeMode = 0;
		if (n1 < n2)
			sizeMode = 1;
		else if (n1 > n2)
			sizeMode = 2;

		double[,] C = null;
		switch (sizeMode)
		{
			case 0:
			case 1:
				C = PairwiseDistances(A1, A2);
				break;

			case 2:
				C = PairwiseDistances(A2, A1);
				break;
		}

		C = PadToSquare(C);
		C = Swap(C);

		int[] result = HungarianAssignment(C);
		// With fewer A1 points, the first n1 entries are the real rows. With fewer A2 points the
		// result is inverted: A1 = 3, A2 = 2 and [2, 0, 1] give [1, -1, 0].
		switch (sizeMode)
		{
			case 1:
				Array.Resize(ref result, n1);
				break;
			case 2:
				int[] resInverse = CreateAssignmentsArray(n1);
				for (int i = 0; i < n2; ++i)
					resInverse[result[i]] = i;

				result = resInverse;
				break;
		}

		return result;
	}

	/// <summary>
	/// Non-positive intervals and the first interval are left out of the min/max. Fewer than three
	/// targets, no counted interval, or a min/max ratio at or above the threshold return the input
	/// list itself as the single group.
	/// </summary>
	public static List<List<T>> SplitByTimeGaps<T>(List<T> livingTargets, List<DateTime> livingTimestamps, double timeDisproportionThreshold)
	{
		if (livingTargets == null || livingTargets.Count == 0)
			throw new ArgumentException("Нулевое количество объектов");

		var length = livingTargets.Count;
		if (livingTimestamps.Count != length)
			throw new ArgumentException("Несоответствие количества объектов и времен");

		var result = new List<List<T>>();
		if (length < 3)
		{
			result.Add(livingTargets);
			return result;
		}

		// calculating time spans between sequential targets
		var timeSpans = new TimeSpan[length - 1];
		for (int i = 0; i < length - 1; ++i)
			timeSpans[i] = livingTimestamps[i + 1] - livingTimestamps[i];

		var maxTimeSpan = TimeSpan.Zero;
		var minTimeSpan = maxTimeSpan;

		// counting intervals except the first one
		for (int i = 1; i < length - 1; ++i)
		{
			if (timeSpans[i] <= TimeSpan.Zero)
				continue;

			if (minTimeSpan == TimeSpan.Zero)
			{
				minTimeSpan = timeSpans[i];
				maxTimeSpan = minTimeSpan;
				continue;
			}

			if (timeSpans[i] < minTimeSpan)
				minTimeSpan = timeSpans[i];

			else if (timeSpans[i] > maxTimeSpan)
				maxTimeSpan = timeSpans[i];
		}

		if (maxTimeSpan == TimeSpan.Zero)
		{
			result.Add(livingTargets);
			return result;
		}

		if (minTimeSpan.TotalMilliseconds / maxTimeSpan.TotalMilliseconds >= timeDisproportionThreshold)
		{
			result.Add(livingTargets);
			return result;
		}

		// E.g. times 0, 1, 2, 3 and 10 s with threshold 0.5: the counted spans 1, 1 and 7 s give a
		// ratio of 1/7, and targetGap falls just under 2000 ms, so the groups are [0..3] and [10].
		var targetGap =
			(minTimeSpan - TimeSpan.FromTicks(1)).TotalMilliseconds / timeDisproportionThreshold;

		var group = new List<T>();
		group.Add(livingTargets[0]);
		for (int i = 1; i <= length; ++i)
		{
			// The first interval is tested here despite being left out of the statistics; i ==
			// length flushes the last group.
			bool newGroup = i == length || timeSpans[i - 1].TotalMilliseconds > targetGap;
			if (!newGroup)
			{
				group.Add(livingTargets[i]);
				continue;
			}

			if (group.Count > 0)
				result.Add(group);

			if (i < length)
			{
				group = new List<T>();
				group.Add(livingTargets[i]);
			}
		}

		return result;
	}

	/// <summary>
	/// Performs object correspondence tracking through input sequence of timestamped target groups
	/// </summary>
	/// <typeparam name="T">The type of target objects</typeparam>
	/// <param name="objectGroups">Input groups of target objects</param>
	/// <param name="pointGroups">Input groups of target points</param>
	/// <param name="timestamps">Timestamps for object groups</param>
	/// <param name="threshold">Relative speed threshold</param>
	/// <returns>Collection of output groups of tracked target objects</returns>
	public static List<List<T>> ChainTrajectories<T>(List<List<T>> objectGroups, List<List<Point>> pointGroups, List<DateTime> timestamps, double threshold)
	{
		// Each output list is one trajectory, starting with one per object of group 0.
		// lastGroupIndices maps the previous step's points to trajectories, and
		// groupIndicesSpeedSum sums each trajectory's link speeds.
		var n1 = objectGroups.Count;

		if (pointGroups.Count != n1)
			throw new Exception("Несоответствие количества групп объектов и точек");

		var resultGroups = new List<List<T>>();

		var firstCount = objectGroups[0].Count;
		var lastGroupIndices = new int[firstCount];
		var groupIndicesSpeedSum = new List<double>(new double[firstCount]);

		for (int i = 0; i < firstCount; ++i)
		{
			var initialEmpty = new List<T>();
			initialEmpty.Add(objectGroups[0][i]);
			resultGroups.Add(initialEmpty);
			lastGroupIndices[i] = i;
		}

		// A point whose link was rejected as too fast is offered again, with its own time and
		// trajectory, in the next step only.
		var lscPts = new List<Point>();
		var lscIdxs = new List<int>();
		var lscTimes = new List<DateTime>();
		for (int gIdx = 1; gIdx < n1; ++gIdx)
		{
			if (objectGroups[gIdx].Count != pointGroups[gIdx].Count)
				throw new Exception("Несоответствие количества объектов и точек в группе #" + gIdx);

			var pts1 = pointGroups[gIdx - 1].ToArray();
			var pts2 = pointGroups[gIdx].ToArray();
			var objs2 = objectGroups[gIdx].ToArray();
			var pts1Times = new DateTime[pts1.Length];
			for (int i = 0; i < pts1Times.Length; ++i)
				pts1Times[i] = timestamps[gIdx - 1];

			if (lscPts.Count > 0)
			{
				int s = pts1.Length;
				int lscCount = lscPts.Count;
				Array.Resize(ref pts1, s + lscCount);
				Array.Resize(ref lastGroupIndices, s + lscCount);
				Array.Resize(ref pts1Times, s + lscCount);
				for (int i = 0; i < lscCount; ++i)
				{
					pts1[s + i] = lscPts[i];
					lastGroupIndices[s + i] = lscIdxs[i];
					pts1Times[s + i] = lscTimes[i];
				}

				lscPts.Clear();
				lscIdxs.Clear();
				lscTimes.Clear();
			}

			// points count
			int n1Count = pts1.Length;
			int n2Count = pts2.Length;

			var assignments = (n1Count == 0 || n2Count == 0) ? CreateAssignmentsArray(n1Count) : MatchPoints(pts1, pts2);

			// indicators of original group point use
			var usedIndicesInv = CreateAssignmentsArray(n2Count);
			var usedIndices = CreateAssignmentsArray(n2Count); // indices of original group elements to which the points correspond

			// time interval
			var dt = (timestamps[gIdx] - timestamps[gIdx - 1]).TotalSeconds;
			if (dt <= 0)
				throw new Exception("Недопустимое значение разницы времени для группы #" + gIdx);

			// migration through input sequence of groups
			for (int i = 0; i < n1Count; ++i)
			{
				int aidx = assignments[i]; // assigning index
				if (aidx < 0)
					continue;

				// group index
				int gidx = lastGroupIndices[i];

				// Speed is measured from the point's own time. The average is the sum over count -
				// 1 links; e.g. 5 units in 0.5 s is 10, and against an average of 4 that is 2.5,
				// rejected when threshold <= 2.5. A trajectory with one object or a zero average
				// accepts any link.
				double speedValue = (pts2[aidx] - pts1[i]).Length / (timestamps[gIdx] - pts1Times[i]).TotalSeconds;
				double aveSpeed = groupIndicesSpeedSum[gidx];
				int objCount = resultGroups[gidx].Count;

				if (aveSpeed != 0 && objCount > 1)
				{
					aveSpeed /= (objCount - 1);
					if((speedValue/aveSpeed) >= threshold)
					{
						lscPts.Add(pts1[i]);
						lscIdxs.Add(gidx);
						lscTimes.Add(pts1Times[i]);
						continue;
					}
				}

				resultGroups[gidx].Add(objs2[aidx]);
				groupIndicesSpeedSum[gidx] += speedValue;
				usedIndicesInv[aidx] = i;
				usedIndices[aidx] = gidx;
			}

			// creating new group for unused group point
			for (int k = 0; k < n2Count; ++k)
			{
				if (usedIndicesInv[k] >= 0)
					continue;

				int pointIndex = resultGroups.Count;
				resultGroups.Add(new List<T>());
				groupIndicesSpeedSum.Add(0);
				resultGroups[pointIndex].Add(objs2[k]);
				usedIndices[k] = pointIndex;
			}

			lastGroupIndices = usedIndices;
		}

		return resultGroups;
	}
}
