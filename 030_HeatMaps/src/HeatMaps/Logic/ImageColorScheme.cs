/*
 * Colour schemes for heat-map pictures, each with a Description key; BlueGreenYellowRed, value 1,
 * is the scheme Create sets.
 */
using System.ComponentModel;
namespace HeatMaps.Logic {
    public enum ImageColorScheme : int {
        [System.ComponentModel.Description("Plugins.HeatMaps.BlueRedColorType")]
        BlueRed = 0,
        [System.ComponentModel.Description("Plugins.HeatMaps.BlueGreenYellowRedColorType")]
        BlueGreenYellowRed = 1,
        [System.ComponentModel.Description("Plugins.HeatMaps.VioletYellowColorType")]
        VioletYellow = 2,
    }
}
