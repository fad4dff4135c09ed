/*
 * Opacity levels with Description keys; OpacityLookup.GetOpacity turns a level into the value the
 * image generator takes, and Create uses Medium.
 */
using System.ComponentModel;
namespace HeatMaps.Logic {
    public enum OpacityTypes : int {
        [System.ComponentModel.Description("Plugins.HeatMaps.OpacityLow")]
        Low = 0,
        [System.ComponentModel.Description("Plugins.HeatMaps.OpacityMedium")]
        Medium = 1,
        [System.ComponentModel.Description("Plugins.HeatMaps.OpacityHigh")]
        High = 2,
    }
}
