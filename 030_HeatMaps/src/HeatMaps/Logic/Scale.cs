/*
 * Scales taken by the image generator; Linear is 0, so a parameter set that never sets ScaleType
 * reads as Linear.
 */
using System.ComponentModel;
namespace HeatMaps.Logic {
    public enum Scale : int {
        [System.ComponentModel.Description("Plugins.HeatMaps.ScaleLinear")]
        Linear = 0,
        [System.ComponentModel.Description("Plugins.HeatMaps.ScaleLogarithmic")]
        Logarithmic = 1,
        [System.ComponentModel.Description("Plugins.HeatMaps.ScaleExponential")]
        Exponential = 2,
    }
}
