using System;

namespace Gardalor.Config
{
    /// <summary>The monitoring settings of the configuration.</summary>
    [Serializable]
    public class MonitoringInfo
    {
        /// <summary>Whether the servers' state is watched (the monitoring agent polls only then).</summary>
        public bool MonitoringIsEnabled { get; set; }

        /// <summary>The address of the monitoring service that the servers report to (port 8889 when it names none).</summary>
        public string MonitoringUrl { get; set; }
    }
}
