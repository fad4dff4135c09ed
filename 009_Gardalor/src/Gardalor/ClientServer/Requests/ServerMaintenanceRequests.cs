using System;
using System.Collections.Generic;
using System.IO;

namespace Gardalor.ClientServer
{
    // The requests of the server settings editor (the configurator's TabServers/ServerSettingsEditor) that no
    // processor answers yet: the server refuses them (no processor of their type).

    /// <summary>Asks for the drives of the server machine that can hold the archive. Answer: List&lt;ArchiveDriveInfo&gt;.</summary>
    [Serializable]
    public class DrivesInfoRequest : ServerRequest
    {
        public DrivesInfoRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>A drive of the server machine as the archive settings show it (sizes in MB).</summary>
    [Serializable]
    public class ArchiveDriveInfo
    {
        public string Name { get; set; }
        public int TotalSize { get; set; }
        public int FreeSpace { get; set; }
        public DriveType DriveType { get; set; }
    }

    /// <summary>
    /// Asks for the replication state of the server (ReplicationInfo); IsEnableManualReplication true starts the
    /// manual replication, false stops it, null only asks.
    /// </summary>
    [Serializable]
    public class ReplicationInfoRequest : ServerRequest
    {
        public ReplicationInfoRequest(string serverUrl, bool? isEnableManualReplication, AuthInfo authInfo)
            : base(serverUrl, authInfo)
        {
            IsEnableManualReplication = isEnableManualReplication;
        }

        public bool? IsEnableManualReplication { get; set; }
    }

    /// <summary>
    /// A packet of an update file for the server (InstallUpdateRequestProcessor, left out of the build): the bytes at
    /// BytesOffset; the server answers ServerTransferComplete for each packet it took.
    /// </summary>
    [Serializable]
    public class InstallUpdateRequest : ServerRequest
    {
        public InstallUpdateRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }

        public byte[] Bytes { get; set; }
        public long BytesOffset { get; set; }
        public bool IsFirstPacket { get; set; }
        public bool IsLastPacket { get; set; }
    }

    /// <summary>The server took a packet of a transfer.</summary>
    [Serializable]
    public class ServerTransferComplete
    {
    }
}

/// <summary>The server's replication state: its thresholds, its archive's bounds and the other servers' archives.</summary>
[Serializable]
public class ReplicationInfo
{
    public Guid ServerId { get; set; }

    public string ServerName { get; set; }

    public bool IsEnableManualReplication { get; set; }

    /// <summary>The server's replication schedule.</summary>
    public Gardalor.Config.ReplicationSheduler ReplicationSheduler { get; set; }

    public int ReplicationThreshold { get; set; }

    public int ReplicationThresholdToMove { get; set; }

    public DateTime FirstReplicationFrameTime { get; set; }

    public DateTime LastReplicationFrameTime { get; set; }

    public double SaveSpeedMBytesPerSecond { get; set; }

    public Dictionary<Guid, Gardalor.Archiving.ArchiveServerInfo> ReplicationServerInfoMap { get; set; }
}
