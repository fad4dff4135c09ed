/*
 * Records the gaps in milliseconds between successive DateTime stamps and closes a portion once
 * its time span reaches the analysis window divided by the number of portions.
 */
using System;

namespace SolveTro.Stat
{
    public class DateTimeFlowStatistics : BaseFlowStatistics<DateTime>
    {
        DateTime _lastValueTicks;
        readonly double _portionAnalyseWindowMs;

        public DateTimeFlowStatistics(double analyseWindowMs = 5000, int analysePortions = 5)
            : base(analysePortions)
        {
            lock (ObjLocker)
            {
                // Each portion covers an equal share of the window, so 5000 ms over 5 portions
                // gives 1000 ms, and never less than 1 ms.
                _portionAnalyseWindowMs = analyseWindowMs / analysePortions;
                if (_portionAnalyseWindowMs < 1)
                {
                    _portionAnalyseWindowMs = 1;
                }
            }
        }

        protected override double? GetValue(DateTime rawValue)
        {
            double? value = null;
            // The first stamp after construction or Clear only sets the reference and yields no
            // value.
            if (_lastValueTicks != default(DateTime))
            {
                var elapsed = rawValue - _lastValueTicks;
                value = elapsed.TotalMilliseconds;
            }

            // A stamp earlier than the previous one is dropped but still becomes the new
            // reference.
            if (value < 0 && value != null)
            {
                value = null;
            }

            _lastValueTicks = rawValue;

            return value;
        }

        protected override bool IsPortionFull(DateTime rawValue)
        {
            // Measured from the stamp that produced the portion's first counted gap.
            return (rawValue - PortionFirstItemRawValue).TotalMilliseconds >= _portionAnalyseWindowMs;
        }

        protected override void BaseClear()
        {
            _lastValueTicks = default(DateTime);
        }
    }
}
