using System;

namespace Gardalor.Config
{
    /// <summary>The monitoring settings of the configuration.</summary>
    [Serializable]
    public class MonitoringInfo
    {
        /// <summary>Whether the servers' state is watched (the monitoring agent polls only then).</summary>
        public bool MonitoringIsEnabled { get; set; }

        /// <summary>The servers that the monitoring cloud watches.</summary>
        public System.Collections.Generic.List<Guid> ServerForMonitoring { get; set; } = new System.Collections.Generic.List<Guid>();

        /// <summary>The address of the monitoring service that the servers report to (host, optionally with the port; 8889
        /// when it names none), and the system's account there.</summary>
        public string MonitoringUrl { get; set; }

        public string MonitoringUserName { get; set; }

        public string MonitoringPass { get; set; }

        /// <summary>How often the servers push their state to the monitoring service, in ms.</summary>
        public int MonitoringPushIntervalMs { get; set; }
    }
}
