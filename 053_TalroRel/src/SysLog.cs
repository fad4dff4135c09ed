using System.Configuration;
using Gardalor;

namespace TalroRel
{
    /// <summary>
    /// The gateway's detailed ("system") log: named loggers of the Logger facade, and the switch that turns the
    /// detailed messages on (appSettings key SystemLogEnabled = true in the program's .config; off by default).
    /// </summary>
    internal static class SysLog
    {
        public static bool IsSystemLogEnabled()
        {
            bool enabled;
            return bool.TryParse(ConfigurationManager.AppSettings["SystemLogEnabled"], out enabled) && enabled;
        }

        public static IMcLogger GetLogger(string name)
        {
            return Logger.CreateLogger(name);
        }
    }
}
