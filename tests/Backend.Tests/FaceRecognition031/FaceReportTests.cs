extern alias face031;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using FaceRecognition.Common;
using FaceRecognition.Events;
using FaceRecognition.Settings;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using Gardalor.ScheduledReports.ReportResults;
using Xunit;

namespace Backend.Tests.FaceRecognition031
{
    /// <summary>
    /// The scheduled face reports (HTML table, CSV) from the face events of the archive and the
    /// persons of the face database.
    /// </summary>
    [Collection("Face plug-in logger")]
    public class FaceReportTests
    {
        private static readonly DateTime End = new DateTime(2024, 5, 3, 0, 0, 0, DateTimeKind.Utc);
        private static readonly FaceGroup Staff = new FaceGroup(Guid.NewGuid(), "Staff", 0);
        private static readonly FaceGroup Guards = new FaceGroup(Guid.NewGuid(), "Guards & Co", 0);
        private readonly FaceRecord _anna = new FaceRecord { LastName = "Ivanova", FirstName = "Anna", Groups = { Staff } };
        private readonly FaceRecord _boris = new FaceRecord { LastName = "Petrov", FirstName = "Boris", Patronymic = "P", Groups = { Guards } };
        private readonly Recorder<IArchiveEventsReader> _archive;

        private class Persons : FaceRecognitionReportSource
        {
            public List<FaceRecord> Records;

            public override List<FaceRecord> GetRecords() => Records;
        }

        public FaceReportTests()
        {
            var deleted = Guid.NewGuid();
            var events = new[]
            {
                Seen(_anna.Id, true, 1, 10), Seen(_anna.Id, true, 1, 11), Seen(Guid.Empty, false, 1, 12),
                Seen(deleted, true, 2, 9), Seen(_boris.Id, true, 2, 10),
            };
            _archive = Recorder<IArchiveEventsReader>.Create((name, args) => name == "FindSpecialEvents"
                ? new FindSpecialEventsResult(null, events.Select(e => Recorder<IArchiveEvent>.Create((n, a) => n == "get_RawEvent" ? e : null).Object).ToArray())
                : null);
        }

        private static FaceDetectedNotifyEvent Seen(Guid faceId, bool identified, int day, int hour)
        {
            // The names stored with the event are the old ones: the report takes the database's.
            return new FaceDetectedNotifyEvent(new DateTime(2024, 5, day, hour, 0, 0, DateTimeKind.Utc), faceId, identified, "Old", "Name", "", "",
                new Rect(0.1, 0.1, 0.2, 0.3), new byte[] { 1 });
        }

        private IScheduledReportResult Generate(FaceRecognitionScheduledReportSettings settings, ScheduledReportType type)
        {
            settings.Period = new ReportPeriod(End, TimeSpan.FromDays(2));
            settings.ScheduledReportType = type;
            var generator = new face031::ScheduledReportGenerator(_archive.Object, new Persons { Records = new List<FaceRecord> { _anna, _boris } }, Guid.NewGuid());
            return generator.GenerateReportAsync(settings, CancellationToken.None).Result;
        }

        [Fact]
        public void TheHtmlTableListsRecognisedFacesByDayWithTheDatabaseNamesAndCountsTheUnknownOnes()
        {
            var report = Assert.IsType<HtmlTableReportResult>(Generate(new FaceRecognitionScheduledReportSettings(false, new List<FaceGroup>()), ScheduledReportType.Table));

            Assert.Equal(new[] { "3", "2" }, Regex.Matches(report.Html, "<b>(\\d+)</b>").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal(3, Regex.Matches(report.Html, "<tr>").Count);
            Assert.Contains("rowspan=\"2\"", report.Html);
            Assert.Contains("Anna Ivanova ", report.Html);
            Assert.Contains("Boris Petrov P", report.Html);
            Assert.Contains("Guards &amp; Co", report.Html);
            Assert.DoesNotContain("Old", report.Html);
            Assert.Contains("<sup>*</sup>", report.Html);
            Assert.Contains("Face", report.ResultSummary);
        }

        [Fact]
        public void TheCsvHasALineForEachFaceWithTimeGroupsAndName()
        {
            var report = Assert.IsType<CsvReportResult>(Generate(new FaceRecognitionScheduledReportSettings(false, new List<FaceGroup>()), ScheduledReportType.Csv));

            var lines = report.Csv.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Time;Groups;Name", lines[0]);
            Assert.Equal(6, lines.Length);
            Assert.EndsWith(";Staff;Ivanova Anna ", lines[1]);
            Assert.StartsWith(new DateTime(2024, 5, 2, 10, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("G") + ";Guards & Co;", lines[5]);
        }

        [Fact]
        public void ReportsAfterAnHtmlTableWithTheSameSettingsStillHaveTheUnknownFaces()
        {
            var generator = new face031::ScheduledReportGenerator(_archive.Object, new Persons { Records = new List<FaceRecord> { _anna, _boris } }, Guid.NewGuid());
            var settings = new FaceRecognitionScheduledReportSettings(false, new List<FaceGroup>()) { Period = new ReportPeriod(End, TimeSpan.FromDays(2)), ScheduledReportType = ScheduledReportType.Table };
            generator.GenerateReportAsync(settings, CancellationToken.None).Wait();

            var again = (HtmlTableReportResult)generator.GenerateReportAsync(settings, CancellationToken.None).Result;
            Assert.Equal(new[] { "3", "2" }, Regex.Matches(again.Html, "<b>(\\d+)</b>").Cast<Match>().Select(m => m.Groups[1].Value));
            settings.ScheduledReportType = ScheduledReportType.Csv;
            var csv = (CsvReportResult)generator.GenerateReportAsync(settings, CancellationToken.None).Result;
            Assert.Equal(6, csv.Csv.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void OnlyRecognisedFacesOfTheChosenGroupsAreSearchedAndTheGroupsHeadTheTable()
        {
            var report = (HtmlTableReportResult)Generate(new FaceRecognitionScheduledReportSettings(true, new List<FaceGroup> { Staff }), ScheduledReportType.Table);

            var query = (SpecialEventsSearchParams)_archive.Calls.Single(c => c.Name == "FindSpecialEvents").Args[0];
            var faceIds = query.QueryOptions.GetComparison(0);
            Assert.Equal(new object[] { _anna.Id }, faceIds.Select(c => c.Data));
            Assert.Equal(ArchiveDbDataComparisonTypes.Equal, faceIds.Single().DbDataComparisonTypes);
            Assert.Equal(true, query.QueryOptions.GetComparison(1).Single().Data);
            Assert.Contains("\"Staff\"", report.Html);
            Assert.DoesNotContain("<sup>*</sup>", report.Html);
        }
    }
}
