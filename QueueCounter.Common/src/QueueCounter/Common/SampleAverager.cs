using System.Collections.Generic;
using System.Linq;

namespace QueueCounter.Common
{
    public static class SampleAverager
    {
        /// <summary>The mean of the counts; 0 when there are none.</summary>
        public static double Average(IReadOnlyList<int> counts)
        {
            return counts.Count == 0 ? 0 : counts.Average();
        }
    }
}
