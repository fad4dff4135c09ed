/*
 * Produces the chart form of a people-counting report. It renders a fixed 600×400 bitmap through
 * PeopleCountingReportImageData and builds an HTML head with total in and out counts. The
 * description text comes from ReportSummaryBuilder, which the CSV presenter uses as well.
 */
using System.Drawing;
using System.Text;
using Gardalor.ScheduledReports;

using Localization;
using Strings = Localization.Strings;
using PeopleCounting.Common;

internal class ChartReportPresenter
{
    private const int ImageWidth = 600;
    private const int ImageHeight = 400;
    /// <summary>
    /// This is only the starting capacity of the head's StringBuilder; the builder grows if the
    /// text is longer.
    /// </summary>
    private const int HeadCapacity = 1000;

    /// <summary>
    /// These labels are read once, when the type is initialized, so later changes to what Strings
    /// returns do not reach them.
    /// </summary>
    private static readonly string OutLabel = Strings.Tracker.AutoSave.Out;
    private static readonly string InLabel = Strings.Tracker.AutoSave.In;
    private static readonly string TotalLabel = Strings.Plugins.PeopleCounting.GUI.Report.Total;

    public ScheduledReportType ScheduledReportForm => ScheduledReportType.Chart;

    public Bitmap GetReportPresentation(IScheduledReportSettings settings, ReportData scheduledReportData)
    {
        PeopleCountingReportImageData renderer = new PeopleCountingReportImageData();
        Size size = new Size(ImageWidth, ImageHeight);
        return renderer.CreateBitmap(settings, scheduledReportData, size);
    }

    public string GetDescription(IScheduledReportSettings settings) => ReportSummaryBuilder.GetSummary(settings);

    public string GetReportHead(IScheduledReportSettings settings, ReportData scheduledReportData)
    {
        StringBuilder builder = new StringBuilder(HeadCapacity);
        long enterCount = scheduledReportData.GetTotalEnterCount();
        long exitCount = scheduledReportData.GetTotalExitCount();
        builder.Append("<font face=\"Open Sans\">\n");
        // With labels "In" and "Total" and 12 entries, this appends "In Total: <b>12</b><br>".
        builder.Append(string.Format("{0} {1}: <b>{2}</b><br>\n", InLabel, TotalLabel, enterCount));
        // The exits line ends with <p> instead of <br>, so a paragraph break separates the head
        // from whatever follows it.
        builder.Append(string.Format("{0} {1}: <b>{2}</b><p>\n", OutLabel, TotalLabel, exitCount));
        builder.Append("</font>");
        return builder.ToString();
    }
}
