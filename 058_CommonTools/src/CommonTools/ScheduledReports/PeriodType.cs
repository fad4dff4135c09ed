/*
 * Period units for scheduled reports, each tagged with a dotted Description text key.
 */
using System.ComponentModel;

namespace CommonTools.ScheduledReports
{
	public enum PeriodType
	{
		[Description("Common.Action.Minutes")]
		Minute,
		[Description("Common.Action.Hours")]
		Hour,
		[Description("Common.Action.Days")]
		Day
	}
}
