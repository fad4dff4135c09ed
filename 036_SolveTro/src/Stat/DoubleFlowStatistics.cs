/*
 * Specialises flow statistics for raw double samples. Each value passes through unchanged. A
 * portion counts as full once the base PortionIndexOfItems reaches maxElementsCount divided by the
 * number of portions.
 */
namespace SolveTro.Stat
{
    public class DoubleFlowStatistics : BaseFlowStatistics<double>
    {
        #region Closure Variables

        private readonly int _portionMaxElementsCount;
        #endregion
        public DoubleFlowStatistics(int maxElementsCount, int analysePortions = 5) : base(analysePortions)
        {
            lock (ObjLocker)
            {
                // Example: 5000 and 5 give 1000 per portion, while 3 and 5 give 0, which is raised
                // to 1.
                _portionMaxElementsCount = maxElementsCount/analysePortions;
                if (_portionMaxElementsCount < 1)
                    _portionMaxElementsCount = 1;
            }
        }


        protected override double? GetValue(double rawValue)
        {
            return rawValue;
        }

        protected override bool IsPortionFull(double rawValue)
        {
            return PortionIndexOfItems >= _portionMaxElementsCount;
        }

        protected override void BaseClear()
        {
            //nothing to clear
        }
    }
}
