using System;
using System.Collections.Generic;

namespace CrowdCounter.Common
{
    public static class ResultMerger
    {
        /// <summary>
        /// Per zone, the mean of the detectors' counts, rounded half up; zeros when no detector gave a result.
        /// </summary>
        public static int[] MergeResults(List<int[]> results, int zoneCount)
        {
            var merged = new int[zoneCount];
            if (results == null || results.Count == 0)
                return merged;
            for (int zone = 0; zone < zoneCount; zone++)
            {
                double sum = 0;
                foreach (var result in results)
                    sum += result[zone];
                merged[zone] = (int)Math.Floor(sum / results.Count + 0.5);
            }
            return merged;
        }
    }
}
