/*
 * Extension that copies the show and save flags from the external heat-map settings into the
 * logic-layer channel settings.
 */
using HeatMaps.Logic;

using HeatmapMap = HeatMaps.HeatMapSettingsExternal;

internal static class HeatMapSettingsMapper
{
    public static HeatMapChannelSpecificSettings ToLogicSettings(this HeatmapMap map)
    {
        return new HeatMapChannelSpecificSettings()
        {
            NeedToShowHeatMap = map.NeedToShowHeatMap,
            IsSaveHMData = map.IsSaveHMData
        };
    }
}
