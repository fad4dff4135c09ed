/*
 * Lists the colour schemes a heat map can use; each Description attribute holds a text key for
 * that scheme.
 */
using System.ComponentModel;

namespace HeatMaps.Logic
{
    public enum ImageGenerator
    {
        [Description("Plugins.HeatMaps.BlueRedColorType")]
        BlueRed,

        [Description("Plugins.HeatMaps.BlueGreenYellowRedColorType")]
        BlueGreenYellowRed,

        [Description("Plugins.HeatMaps.GreyScaleColorType")]
        GreyScale
    }
}
