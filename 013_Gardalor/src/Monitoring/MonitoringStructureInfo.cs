using System;
using System.Collections.Generic;

namespace Gardalor.Monitoring
{
    /// <summary>The servers of a system and their cameras, as the monitoring cloud keeps them (JSON).</summary>
    [Serializable]
    public class MonitoringStructureInfo
    {
        public MonitoringStructureInfo()
        {
            Servers = new List<MonitoringServerInfo>();
        }

        public MonitoringStructureInfo(Guid systemId, List<MonitoringServerInfo> servers)
        {
            SystemId = systemId;
            Servers = servers;
        }

        public Guid SystemId { get; set; }

        public List<MonitoringServerInfo> Servers { get; set; }
    }

    /// <summary>A watched server: its name, address, id and cameras.</summary>
    [Serializable]
    public class MonitoringServerInfo
    {
        public MonitoringServerInfo()
        {
            Cameras = new List<MonitoringCameraInfo>();
        }

        public MonitoringServerInfo(string name, string url, Guid serverId, List<MonitoringCameraInfo> cameras)
        {
            Name = name;
            Url = url;
            ServerId = serverId;
            Cameras = cameras;
        }

        public string Name { get; set; }

        public string Url { get; set; }

        public Guid ServerId { get; set; }

        public List<MonitoringCameraInfo> Cameras { get; set; }
    }

    /// <summary>A camera of a watched server.</summary>
    [Serializable]
    public class MonitoringCameraInfo
    {
        public MonitoringCameraInfo()
        {
        }

        public MonitoringCameraInfo(string name, string ip, Guid channelId)
        {
            Name = name;
            Ip = ip;
            ChannelId = channelId;
        }

        public string Name { get; set; }

        public string Ip { get; set; }

        public Guid ChannelId { get; set; }
    }
}
