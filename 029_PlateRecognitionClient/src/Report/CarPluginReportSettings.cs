/*
 * Read-only report settings that hold a single filter string, fixed when the object is
 * constructed.
 */
using Gardalor.GUI.Reports;

namespace PlateRecognition.Client.Report
{
    class CarPluginReportSettings : IPluginReportSettings
    {
        public string FilterString { get; }

        public CarPluginReportSettings(string filterString)
        {
            FilterString = filterString;
        }
    }
}
