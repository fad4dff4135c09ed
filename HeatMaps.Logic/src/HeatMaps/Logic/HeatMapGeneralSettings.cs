using System;
using Gardalor.Analysis.TrackerNS;

namespace HeatMaps.Logic
{
    /// <summary>
    /// The heat-map analyst's general settings (the same for all channels): where and how often the analyst's data
    /// store writes the heat maps' data as CSV files.
    /// </summary>
    [Serializable]
    public class HeatMapGeneralSettings
    {
        public HeatMapGeneralSettings()
        {
            SaveHMDataUnloadPeriod = PeopleCountingReportPeriodDuration.Day;
        }

        public HeatMapGeneralSettings(HeatMapGeneralSettings other)
        {
            SaveHMDataUnloadPeriod = other.SaveHMDataUnloadPeriod;
            PathToSavedHMData = other.PathToSavedHMData;
        }

        /// <summary>How often the data is written (each file holds one such period).</summary>
        public PeopleCountingReportPeriodDuration SaveHMDataUnloadPeriod { get; set; }

        /// <summary>The folder of the CSV files; none, no files.</summary>
        public string PathToSavedHMData { get; set; }
    }
}
