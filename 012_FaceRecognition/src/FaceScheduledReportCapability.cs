/*
 * Reports through IScheduledReportCapability that face reports can be produced as Table or Csv;
 * the getter builds a new two-element array on each read.
 */
using System.Collections.Generic;

using Gardalor.ScheduledReports;

namespace FaceRecognition
{
    public class FaceScheduledReportCapability : IScheduledReportCapability
    {
        public IEnumerable<ScheduledReportType> AvailableReportTypes
        {
            get
            {
                return new[]
                {
                    ScheduledReportType.Table,
                    ScheduledReportType.Csv,
                };
            }
        }
    }
}
