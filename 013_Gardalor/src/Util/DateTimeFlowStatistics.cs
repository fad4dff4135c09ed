namespace Gardalor.Util
{
    /// <summary>
    /// Intervals between timestamps (ms), averaged over portions of analyseWindowMs / analysePortions: the browser
    /// client's SolveTro.Stat.DateTimeFlowStatistics, with the rate the intervals give. Fps is 0 while the statistics
    /// have not been updated within actualPeriodMs.
    /// </summary>
    public class DateTimeFlowStatistics : SolveTro.Stat.DateTimeFlowStatistics
    {
        private readonly int _actualPeriodMs;

        public DateTimeFlowStatistics(double analyseWindowMs, int analysePortions, int actualPeriodMs)
            : base(analyseWindowMs, analysePortions)
        {
            _actualPeriodMs = actualPeriodMs;
        }

        /// <summary>Frames a second from the mean interval.</summary>
        public double Fps
        {
            get
            {
                double avg = Avg;
                return avg > 0 && IsStatisticsActual(_actualPeriodMs) ? 1000d / avg : 0;
            }
        }
    }
}
