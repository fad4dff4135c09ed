using System;
using CommonTools.ScheduledReports;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;

namespace PeopleCounting.Common
{
    /// <summary>
    /// Settings of a people-counting scheduled report: the host's period and form, and the length of the slots
    /// that the period is split into.
    /// </summary>
    [Serializable]
    public class PeopleCountingScheduledReportSettings : IScheduledReportSettings
    {
        /// <summary>Most slots a report's period may be split into (bars of the chart).</summary>
        public const int MaxValueCountOnChart = 100;

        public PeopleCountingScheduledReportSettings(TimeSpan agregatePeriod)
        {
            AgregatePeriod = agregatePeriod;
        }

        public PeopleCountingScheduledReportSettings(PeopleCountingScheduledReportSettings other)
        {
            AgregatePeriod = other.AgregatePeriod;
            Period = other.Period;
            ScheduledReportType = other.ScheduledReportType;
        }

        /// <summary>One slot a day, as the settings control shows before anything is chosen.</summary>
        public static PeopleCountingScheduledReportSettings GetDefaultSettings()
        {
            return new PeopleCountingScheduledReportSettings(TimeSpan.FromDays(1));
        }

        /// <summary>Length of one slot of the report.</summary>
        public TimeSpan AgregatePeriod { get; set; }

        public PeriodType AgregatePeriodType => PeriodHelper.GetPeriodType(AgregatePeriod);

        public ReportPeriod Period { get; set; }

        public ScheduledReportType ScheduledReportType { get; set; }

        /// <summary>
        /// A slot is longer than zero and not longer than the period, and the period holds no more than
        /// MaxValueCountOnChart slots.
        /// </summary>
        public bool IsValid()
        {
            if (Period == null || AgregatePeriod <= TimeSpan.Zero || AgregatePeriod > Period.PeriodLength)
                return false;
            return Period.PeriodLength.TotalSeconds / AgregatePeriod.TotalSeconds <= MaxValueCountOnChart;
        }

        public bool Equals(IScheduledReportSettings other)
        {
            var settings = other as PeopleCountingScheduledReportSettings;
            return settings != null && settings.Period == Period && settings.ScheduledReportType == ScheduledReportType
                && settings.AgregatePeriod == AgregatePeriod;
        }

        public override bool Equals(object obj) => Equals(obj as IScheduledReportSettings);

        public override int GetHashCode() => AgregatePeriod.GetHashCode() ^ (int)ScheduledReportType;
    }
}
