using System;
using CommonTools.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using Xunit;

namespace Backend.Tests.Base
{
    public class ReportPeriodTests
    {
        [Fact]
        public void PeriodIsTheLargestUnitThatDividesTheSpan()
        {
            Assert.Equal(PeriodType.Day, PeriodHelper.GetPeriodType(TimeSpan.FromHours(48)));
            Assert.Equal(2u, PeriodHelper.GetPeriodCount(TimeSpan.FromHours(48)));
            Assert.Equal(PeriodType.Hour, PeriodHelper.GetPeriodType(TimeSpan.FromHours(5)));
            Assert.Equal(5u, PeriodHelper.GetPeriodCount(TimeSpan.FromHours(5)));
            Assert.Equal(PeriodType.Minute, PeriodHelper.GetPeriodType(TimeSpan.FromMinutes(90)));
            Assert.Equal(90u, PeriodHelper.GetPeriodCount(TimeSpan.FromMinutes(90)));
            Assert.Equal(TimeSpan.FromHours(3), PeriodHelper.ScaleTimeSpan(3, PeriodHelper.GetPeriodLength(PeriodType.Hour)));
        }

        [Fact]
        public void UnknownPeriodTypeHasNoLength()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => PeriodHelper.GetPeriodLength((PeriodType)7));
        }

        [Fact]
        public void ReportPeriodStartsOneLengthBeforeItsEnd()
        {
            var end = new DateTime(2026, 1, 2, 12, 0, 0, DateTimeKind.Utc);
            var period = new ReportPeriod(end, TimeSpan.FromHours(2));
            Assert.Equal(end.AddHours(-2), period.StartTimeUtc);
            Assert.True(period == new ReportPeriod(end, TimeSpan.FromHours(2)));
            Assert.False(period == new ReportPeriod(end, TimeSpan.FromHours(1)));
        }
    }
}
