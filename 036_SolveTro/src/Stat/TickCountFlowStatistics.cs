/*
 * Measures the millisecond gaps between successive tick counts for BaseFlowStatistics, splitting
 * the analysis window into equal portions of at least 1 ms.
 */
namespace SolveTro.Stat
{
	public class TickCountFlowStatistics: BaseFlowStatistics<int>
	{
		private readonly double _portionAnalyseWindowMs;

		private int _lastValueTicks;

		public TickCountFlowStatistics(double analyseWindowMs = 5000d, int analysePortions = 5)
				: base(analysePortions)
		{
			lock (ObjLocker)
			{
				_portionAnalyseWindowMs = analyseWindowMs / analysePortions;

				if (_portionAnalyseWindowMs < 1)
				{
					_portionAnalyseWindowMs = 1d;
				}
			}
		}

		protected override double? GetValue(int rawValue)
		{
			double? value = null;
			// A stored tick count of 0 means no previous value, so the first value after BaseClear
			// gives null, and so does a negative gap.
			if (_lastValueTicks != 0)
			{
				value = rawValue - _lastValueTicks;
			}

			if (value < 0 && value != null)
			{
				value = null;
			}

			_lastValueTicks = rawValue;

			return value;
		}

		protected override bool IsPortionFull(int rawValue)
		{
			return rawValue - PortionFirstItemRawValue >= _portionAnalyseWindowMs;
		}

		protected override void BaseClear()
		{
			_lastValueTicks = 0;
		}
	}
}
