using System;

namespace HeatMaps.Logic
{
    /// <summary>
    /// The heat-map analyst's settings of one channel (SecChannel.AnalystsSettings, serialized).
    /// </summary>
    [Serializable]
    public class HeatMapChannelSpecificSettings
    {
        public bool NeedToShowHeatMap { get; set; }
        public bool IsSaveHMData { get; set; }
        public HeatMapDecayTime DecayTime { get; set; }

        public HeatMapChannelSpecificSettings() { }

        public HeatMapChannelSpecificSettings(HeatMapChannelSpecificSettings other)
        {
            NeedToShowHeatMap = other.NeedToShowHeatMap;
            IsSaveHMData = other.IsSaveHMData;
            DecayTime = other.DecayTime;
        }
    }
}
