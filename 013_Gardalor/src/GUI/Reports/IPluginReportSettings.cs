namespace Gardalor.GUI.Reports
{
    /// <summary>
    /// Settings that a plug-in hands to a report when it opens one (a face id, a filter string …).
    /// </summary>
    public interface IPluginReportSettings
    {
    }
}
