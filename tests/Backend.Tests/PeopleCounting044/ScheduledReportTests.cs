extern alias pc044;
using System;
using System.Linq;
using System.Threading;
using Gardalor.Analysis.TrackerNS;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using Gardalor.ScheduledReports.ReportResults;
using PeopleCounting.Common;
using Xunit;

namespace Backend.Tests.PeopleCounting044
{
    public class ScheduledReportTests
    {
        private static readonly DateTime Start = new DateTime(2026, 1, 5, 0, 0, 0, DateTimeKind.Utc);
        private readonly Guid _channel = Guid.NewGuid();
        private readonly ArchiveFake _archive = new ArchiveFake();

        /// <summary>A kept people-counting event: the counter's totals at that time.</summary>
        private void Totals(double minutes, long inCount, long outCount)
        {
            _archive.Add(_channel, new PeopleCountingEvent { AlertID = _channel, InCount = inCount, OutCount = outCount, EventTime = Start.AddMinutes(minutes) });
        }

        private IScheduledReportResult Report(TimeSpan period, TimeSpan slot, ScheduledReportType type)
        {
            var settings = new PeopleCountingScheduledReportSettings(slot)
            {
                Period = new ReportPeriod(Start + period, period),
                ScheduledReportType = type
            };
            return new pc044::ScheduledReportGenerator(_archive.Reader, _channel).GenerateReportAsync(settings, CancellationToken.None).Result;
        }

        /// <summary>In and out of each row of the CSV form.</summary>
        private long[][] Rows(TimeSpan period, TimeSpan slot)
        {
            var csv = ((CsvReportResult)Report(period, slot, ScheduledReportType.Csv)).Csv;
            var lines = csv.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("From;To;In;Out", lines[0]);
            return lines.Skip(1).Select(l => l.Split(';').Skip(2).Select(long.Parse).ToArray()).ToArray();
        }

        [Fact]
        public void Each_slot_counts_the_rise_of_the_totals_over_the_last_totals_before_it()
        {
            Totals(-30, 5, 0);
            Totals(10, 7, 0);
            Totals(50, 8, 1);
            Totals(70, 12, 3);
            Totals(130, 20, 3);

            var rows = Rows(TimeSpan.FromHours(3), TimeSpan.FromHours(1));

            Assert.Equal(new[] { new long[] { 3, 1 }, new long[] { 4, 2 }, new long[] { 8, 0 } }, rows);
        }

        [Fact]
        public void A_slot_without_totals_counts_nothing_and_the_next_one_counts_from_the_last_totals()
        {
            Totals(-30, 5, 1);
            Totals(150, 9, 2);

            Assert.Equal(new[] { new long[] { 0, 0 }, new long[] { 0, 0 }, new long[] { 4, 1 } }, Rows(TimeSpan.FromHours(3), TimeSpan.FromHours(1)));
        }

        [Fact]
        public void Slots_end_inside_the_period_and_a_short_period_is_one_slot()
        {
            Totals(-30, 5, 0);
            Totals(130, 20, 3);

            // 2.5 hours in slots of an hour: the last half hour makes no slot.
            Assert.Equal(2, Rows(TimeSpan.FromMinutes(150), TimeSpan.FromHours(1)).Length);
            Assert.Single(Rows(TimeSpan.FromMinutes(30), TimeSpan.FromHours(1)));
        }

        [Fact]
        public void Totals_that_start_in_a_slot_count_from_their_first_value_and_a_reset_counts_nothing()
        {
            Totals(10, 5, 2);
            Totals(50, 12, 2);
            Totals(70, 1, 0);

            Assert.Equal(new[] { new long[] { 7, 0 }, new long[] { 0, 0 } }, Rows(TimeSpan.FromHours(2), TimeSpan.FromHours(1)));
        }

        [Fact]
        public void The_table_form_totals_its_rows()
        {
            Totals(-30, 5, 0);
            Totals(50, 8, 1);
            Totals(70, 12, 3);

            var result = (HtmlTableReportResult)Report(TimeSpan.FromHours(2), TimeSpan.FromHours(1), ScheduledReportType.Table);

            Assert.Contains(": <b>7</b><br>", result.Html);
            Assert.Contains(": <b>3</b><p>", result.Html);
            Assert.Equal(3, result.Html.Split(new[] { "<tr" }, StringSplitOptions.None).Length - 1);
            Assert.Contains(Start.ToLocalTime().ToString("g"), result.ResultSummary);
        }
    }
}
