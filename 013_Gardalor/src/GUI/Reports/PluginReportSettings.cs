/*
 * A settings object with no data. The constructor is private, so Empty is the only way to get one,
 * and it builds a new instance on every read.
 */
namespace Gardalor.GUI.Reports
{
    public class PluginReportSettings : IPluginReportSettings
    {
        public static PluginReportSettings Empty
        {
            get { return new PluginReportSettings(); }
        }

        private PluginReportSettings()
        {
        }
    }
}
