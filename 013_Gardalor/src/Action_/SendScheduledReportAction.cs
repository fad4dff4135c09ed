using System;
using CommonTools.ScheduledReports;
using Gardalor.ScheduledReports;

namespace Gardalor.Action_
{
    /// <summary>
    /// A scheduled task's action that sends the channel's report of an analyst (the IScheduledReportGenerator of analyst
    /// AnalystId, in the form and with the filters of ReportSettings) for the PeriodCount units of PeriodType that end when
    /// the task runs, by mail as the e-mail action sends (its mail server, addresses and text).
    /// </summary>
    [Serializable]
    [ActionNotUsedInScenarios]
    [System.Runtime.InteropServices.Guid("02B733BC-CF09-4FD8-94AA-1EC2FB790A7A")]
    public class SendScheduledReportAction : SendEmailAction, ISendScheduledReportAction
    {
        public Guid AnalystId { get; set; }

        /// <summary>The plug-in's report settings (its settings control's), with the report's form; the period is set at each run.</summary>
        public IScheduledReportSettings ReportSettings { get; set; }

        public int PeriodCount { get; set; }

        public PeriodType PeriodType { get; set; }

        public override string Description
        {
            get { return "Send report"; }
        }

        /// <summary>An analyst, its report's settings, a period and an address are chosen.</summary>
        public new bool IsConfigurated
        {
            get { return AnalystId != Guid.Empty && ReportSettings != null && PeriodCount > 0 && !string.IsNullOrEmpty(AdressTo); }
        }
    }
}
