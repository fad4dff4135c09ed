using System;

namespace Gardalor.Config
{
    /// <summary>The monitoring settings of the configuration.</summary>
    [Serializable]
    public class MonitoringInfo
    {
        /// <summary>Whether the servers' state is watched (the monitoring agent polls only then).</summary>
        public bool MonitoringIsEnabled { get; set; }
    }
}
