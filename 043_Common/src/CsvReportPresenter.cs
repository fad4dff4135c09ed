/*
 * Renders plate-recognition report data as semicolon-separated text: a fixed header line, then one
 * line per event with local time, groups, plate, surname and first name, and a localized
 * direction. The summary text comes from ReportSummaryHelper, which the HTML presenter also uses.
 */
using System.Text;
using Gardalor.Events;
using Gardalor.ScheduledReports;
using AutoVPRSPlugin.Core.Events;
using PlateRecognition;
using PlateRecognition.Common;

internal class CsvReportPresenter
{
    private const int CapacityRowsPerReportEntry = 30;

    public ScheduledReportType ScheduledReportForm => ScheduledReportType.Csv;

    public string GetReportPresentation(IScheduledReportSettings settings, PlateScheduledReportData scheduledReportData)
    {
        return GetReportAsCvs(scheduledReportData);
    }

    public string GetDescription(IScheduledReportSettings settings)
    {
        return ReportSummaryHelper.GetSummary(settings);
    }

    private static string GetReportAsCvs(PlateScheduledReportData plateScheduledReportData)
    {
        // Capacity assumes about 30 characters per event; an empty event list starts at zero and
        // the builder grows as needed.
        var stringBuilder = new StringBuilder(CapacityRowsPerReportEntry * plateScheduledReportData.EventsList.Count);
        stringBuilder.AppendLine(@"Time;Group;PlateNumber;Name;Direction");

        foreach (var plateRecognized in plateScheduledReportData.EventsList)
        {
            // The integer direction is mapped to its localized enum description.
            var direction = EnumDescriptionUtils.GetEnumDescriptionFromIntValue(typeof(Directions), plateRecognized.Direction, LocalizationManager.LocManager).ToString();
            stringBuilder.AppendLine(
                plateRecognized.EventTime.ToLocalTime().ToString("G") + ";" +
                plateRecognized.Groups + ";" +
                plateRecognized.PlateText + ";" +
                plateRecognized.LastName + " " + plateRecognized.FirstName + ";" +
                direction);
        }

        return stringBuilder.ToString();
    }
}
