using System.ComponentModel;

namespace HeatMaps.Logic
{
    /// <summary>
    /// How long the live heat map keeps old motion (HeatMapAccumulator.SetDecayTime). Description holds the
    /// localization key.
    /// </summary>
    public enum HeatMapDecayTime
    {
        [Description("Plugins.HeatMaps.DecayTimeFiveMinutes")]
        FiveMinutes = 0,
        [Description("Plugins.HeatMaps.DecayTimeTenMinutes")]
        TenMinutes = 1,
        [Description("Plugins.HeatMaps.DecayTimeThirtyMinutes")]
        ThirtyMinutes = 2,
        [Description("Plugins.HeatMaps.DecayTimeOneHour")]
        OneHour = 3,
    }
}
