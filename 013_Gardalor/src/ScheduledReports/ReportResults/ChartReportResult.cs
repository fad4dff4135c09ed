using System.Drawing;

namespace Gardalor.ScheduledReports.ReportResults
{
    /// <summary>A scheduled report drawn as a chart: the picture's pixels, its caption and the text shown above it.</summary>
    public class ChartReportResult : IScheduledReportResult
    {
        public ChartReportResult(byte[] data, Size size, int stride, int bitsPerPixel, string resultSummary, string reportHead)
        {
            Data = data;
            Size = size;
            Stride = stride;
            BitsPerPixel = bitsPerPixel;
            ResultSummary = resultSummary;
            ReportHead = reportHead;
        }

        public byte[] Data { get; }

        public Size Size { get; }

        public int Stride { get; }

        public int BitsPerPixel { get; }

        public string ResultSummary { get; }

        public string ReportHead { get; }

        public ScheduledReportType ReportType => ScheduledReportType.Chart;
    }
}
