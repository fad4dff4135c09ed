using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoVPRSPlugin;
using AutoVPRSPlugin.Core.Events;
using Gardalor;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using Gardalor.ScheduledReports.ReportResults;
using PlateRecognition.Commands;
using PlateRecognition.Common;
using Backend.Tests.PlateRecognition048;
using Xunit;

namespace Backend.Tests.PlateRecognition043
{
    [Collection("Plate engine")]
    public class PlateReportTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 5, 0, 0, 0, DateTimeKind.Utc);
        private readonly PlateEngineInstall _engine;

        public PlateReportTests(PlateEngineInstall engine)
        {
            _engine = engine;
        }

        private static PlateRecognizedEvent Plate(string text, DateTime time, Directions direction = Directions.In) =>
            new PlateRecognizedEvent(text, "", time, 0.4, 0.4, 0.6, 0.5, 0, 0.9, (int)direction) { EventTime = time };

        private static PlateScheduledReportSettings Settings(ScheduledReportType type) => new PlateScheduledReportSettings(new List<CarGroup>(), new List<Directions>())
        {
            Period = new ReportPeriod(Day.AddDays(2), TimeSpan.FromDays(2)),
            ScheduledReportType = type,
        };

        [Fact]
        public void The_analyst_s_csv_report_lists_the_archive_s_plates_of_the_period_with_their_cars()
        {
            var host = new PlateTestHost(_engine.Folder);
            var analyst = CarDatabaseCommandTests.CreateAnalyst(_engine, host);
            var plate = "K" + new Random().Next(100, 999) + "MM97";
            var record = new CarRecord { LicensePlateNumber = plate, CarOwnerFirstName = "Petr", CarOwnerSecondName = "Sidorov" };
            Assert.False(((CarCommandResult)analyst.ProcessCommand(new AddRecordCommand(record))).IsCommandFail);
            host.Archive.Add(Guid.NewGuid(), Plate(plate, Day.AddHours(10)));
            host.Archive.Add(Guid.NewGuid(), Plate("B001BB01", Day.AddHours(11)));
            host.Archive.Add(Guid.NewGuid(), Plate("C002CC02", Day.AddDays(3)));

            var report = Assert.IsType<CsvReportResult>(((IScheduledReportGenerator)analyst)
                .GenerateReportAsync(Settings(ScheduledReportType.Csv), CancellationToken.None).Result);

            var lines = report.Csv.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Time;Group;PlateNumber;Name;Direction", lines[0]);
            Assert.Equal(3, lines.Length);
            Assert.Contains(lines, l => l.Contains(";" + plate + ";Sidorov Petr;"));
            Assert.Contains(lines, l => l.Contains(";B001BB01;"));
            analyst.ProcessCommand(new RemoveRecordCommand(record));
            analyst.Dispose();
        }

        [Fact]
        public void The_html_table_groups_the_plates_by_day_with_alternating_rows_and_encoded_text()
        {
            var events = new List<PlateRecognizedEvent>
            {
                Plate("A<1>", Day.AddHours(9)),
                Plate("A2", Day.AddHours(10)),
                Plate("A3", Day.AddDays(1).AddHours(9)),
            };
            PlateRecognition.Common.LocalizationManager.LocManager = Localization.LocalizationManager.Instance;
            var html = new HtmlReportPresenter().GetReportPresentation(Settings(ScheduledReportType.Table), new PlateScheduledReportData(events));

            Assert.Contains(": <b>3</b>", html);
            // The day of the first two plates spans their two rows; the next day one row.
            Assert.Contains("rowspan=\"2\"", html);
            Assert.Contains("rowspan=\"1\"", html);
            Assert.Contains("A&lt;1&gt;", html);
            Assert.DoesNotContain("A<1>", html);
            // Five cells a row; the rows alternate light, dark, light across the day boundary.
            Assert.Equal(10, CountOf(html, " bgcolor=#FFFFFF>"));
            Assert.Equal(5, CountOf(html, " bgcolor=#E6E6E6>"));
        }

        private static int CountOf(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;

        [Fact]
        public void The_plate_image_is_cut_from_the_archive_frame_with_a_margin_kept_inside_the_frame()
        {
            var archive = new TestArchive { Frame = new ImageData(200, 100, Day, 24, 0) };
            PlateRecognitionCommon.Logger = new PlateTestHost(_engine.Folder);

            var middle = new PlateRecognizedEvent("A1", "", Day, 0.25, 0.25, 0.75, 0.75, 0, 0.9, 1) { EventTime = Day };
            var image = PlateImageExtractor.ExtractPlateImage(archive, middle, Guid.NewGuid());
            // Half the frame and 10 px each side: 120 x 70, scaled to cover 150 x 50 (x 1.25).
            Assert.Equal(150, image.Width);
            Assert.Equal(87, image.Height);

            var corner = new PlateRecognizedEvent("A2", "", Day, 0.875, 0.0, 1.0, 0.125, 0, 0.9, 1) { EventTime = Day };
            var clamped = PlateImageExtractor.ExtractPlateImage(archive, corner, Guid.NewGuid());
            // The margin stops at the frame's edges: 35 x 32 (not 45 x 32 from x = 165), scaled x 150/35.
            Assert.Equal(150, clamped.Width);
            Assert.Equal(137, clamped.Height);

            archive.Frame = null;
            Assert.Null(PlateImageExtractor.ExtractPlateImage(archive, corner, Guid.NewGuid()));
        }
    }
}
