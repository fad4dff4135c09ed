using Dalledor.Primitives;
using Recar2.Algorithms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Recar2
{
    /// <summary>
    /// Номер, полученый в результте распознавания.
    /// </summary>
    public sealed class ExtPlateNumber : PlateNumber
	{
		/// <summary>
		/// Возвращает направление, в котором двигался ТС.
		/// </summary>
		public MovementDirection MovementDirection => _decision.MovementDirection;

        /// <summary>
        /// Возвращает временные метки всех кадров, захваченных для распознавания.
        /// </summary>
        public IEnumerable<DateTime> FramesTimeStamps => _decision.Frames.Select(f => f.TimeStamp);

        internal IFrameInfo BestFrame => _decision.BestFrame;

        /// <summary>
        /// Direction and frame times are read from the decision on every access. FramesTimeStamps
        /// is a lazy query that runs again on each enumeration.
        /// </summary>
        internal ExtPlateNumber(Decision decision) : base(decision) { }
    }
}
