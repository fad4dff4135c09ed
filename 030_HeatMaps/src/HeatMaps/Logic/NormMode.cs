/*
 * Normalisation modes; Coord, labelled by the space key, is 0 and Create's choice.
 */
using System.ComponentModel;
namespace HeatMaps.Logic {
    public enum NormMode : int {
        [System.ComponentModel.Description("Plugins.HeatMaps.NormModeSpace")]
        Coord = 0,
        [System.ComponentModel.Description("Plugins.HeatMaps.NormModeTime")]
        Time = 1,
    }
}
