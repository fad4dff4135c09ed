/*
 * Per-camera status values that GetStatus returns, with fixed codes 0 to 3.
 */
namespace HeatMaps.GUI.ReportGenerator {
    public enum HeatMapStatus : int {
        Ok = 0,
        NoData = 1,
        NoArchive = 2,
        ExcludedTime = 3,
    }
}
