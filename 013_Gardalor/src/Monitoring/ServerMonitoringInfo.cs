using System;

namespace Gardalor.Monitoring
{
    /// <summary>
    /// The server's state as its /serverinfo address gives it to the monitoring agent (054's ServerInfoPoller):
    /// which server answers and its version.
    /// </summary>
    [Serializable]
    public class ServerMonitoringInfo
    {
        public Guid ServerId { get; set; }

        public string ServerName { get; set; }

        public string ServerVersion { get; set; }
    }
}
