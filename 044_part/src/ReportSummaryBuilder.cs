/*
 * Builds the summary text shared by the report forms. It names the plugin in bold, then gives the
 * number of periods with their unit and the start and end of the report span in local time.
 */
using System;

using Gardalor.ScheduledReports;

using CommonTools.ScheduledReports;

using Localization;
using Strings = Localization.Strings;

public static class ReportSummaryBuilder
{
    public static string GetSummary(IScheduledReportSettings settings)
    {
        string unitName;
        // Only minute, hour and day period types have a unit name. Any other type throws, so every
        // caller of GetSummary fails for such settings.
        PeriodType periodType = PeriodHelper.GetPeriodType(settings.Period.PeriodLength);
        switch (periodType)
        {
            case PeriodType.Minute:
                unitName = Strings.Common.Action.MinutesLower;
                break;
            case PeriodType.Hour:
                unitName = Strings.Common.Action.HoursLower;
                break;
            case PeriodType.Day:
                unitName = Strings.Common.Action.DaysLower;
                break;
            default:
                throw new ArgumentOutOfRangeException("settings", $"Period type [{periodType}] not supported!");
        }
        string peopleTotal = Localization.Strings.Plugins.PeopleCounting.GUI.Report.PeopleTotalDetailed;
        uint periodCount = PeriodHelper.GetPeriodCount(settings.Period.PeriodLength);
        // The end is shown one minute early because the "g" format shows only whole minutes. A
        // span ending at 12:00 reads as ending at 11:59, the last minute it covers.
        DateTime lastMinute = settings.Period.EndTimeUtc - TimeSpan.FromMinutes(1.0);
        string summary = $"<font face=\"Open Sans\" color=\"black\"><b>{Strings.Tracker.Plugins.PCCountingPluginName}.</b>\n\n" + $"{peopleTotal} {periodCount} {unitName} " + $"{Localization.Strings.Plugins.PeopleCounting.GUI.Report.FromLower} {settings.Period.StartTimeUtc.ToLocalTime():g} {Localization.Strings.Plugins.PeopleCounting.GUI.Report.ToLower} {lastMinute.ToLocalTime():g}</font>\n";
        return summary;
    }
}
