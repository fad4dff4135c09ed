/*
 * Picks the largest of day, hour or minute that divides a TimeSpan exactly, counts how many such
 * units it holds, and turns units and counts back into TimeSpans.
 */
using System;
using CommonTools.ScheduledReports;

public static class PeriodHelper
{
    public static PeriodType GetPeriodType(TimeSpan timeSpan)
    {
        var divider = TimeSpan.FromDays(1).Ticks;
        // Checked from the largest unit down: 2 days gives Day, 90 minutes fits neither Day nor
        // Hour and gives Minute; a zero span divides evenly and gives Day.
        if (timeSpan.Ticks % divider == 0) return PeriodType.Day;

        divider = TimeSpan.FromHours(1).Ticks;
        if (timeSpan.Ticks % divider == 0) return PeriodType.Hour;

        return PeriodType.Minute;
    }

    public static uint GetPeriodCount(TimeSpan timeSpan)
    {
        var periodType = GetPeriodType(timeSpan);
        switch (periodType)
        {
            case PeriodType.Hour:
                return (uint) timeSpan.TotalHours;
            case PeriodType.Day:
                return (uint)timeSpan.TotalDays;
            default:
                return (uint)timeSpan.TotalMinutes;
        }
    }

    public static TimeSpan GetPeriodLength(PeriodType periodType)
    {
        switch (periodType)
        {
            case PeriodType.Minute:
                return TimeSpan.FromMinutes(1);
            case PeriodType.Hour:
                return TimeSpan.FromHours(1);
            case PeriodType.Day:
                return TimeSpan.FromDays(1);
            default:
                throw new ArgumentOutOfRangeException("periodType", periodType, null);
        }
    }

    public static TimeSpan ScaleTimeSpan(uint count, TimeSpan period)
    {
        // Multiplies in seconds as a double, so count 3 with one hour gives 10800 seconds.
        return TimeSpan.FromSeconds(period.TotalSeconds*count);
    }

}
