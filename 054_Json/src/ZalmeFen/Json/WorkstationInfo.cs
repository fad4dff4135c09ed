/*
 * Serializable record joining a server's id, name, URL and UTC time with the ComputerInfo and
 * ServerMonitoringInfo types that the two monitors pass to their sink.
 */
using System;
using Gardalor.Monitoring;

namespace ZalmeFen.Json
{
    [Serializable]
    public class WorkstationInfo
    {
        public Guid ServerId { get; set; }
       
        public string ServerName { get; set; }
        
        public string ServerUrl { get; set; }
        
        public DateTime TimeUtc { get; set; }

        public ComputerInfo ComputerInfo { get; set; }

        public ServerMonitoringInfo ServerInfo { get; set; }
    }
}
