using System;
using System.Collections.Generic;

namespace Gardalor.ClientServer
{
    // The typed requests of the server machine's services (network adapter, drives, update downloads).

    /// <summary>The settings of a network adapter of the server machine.</summary>
    [Serializable]
    public class NetworkAdapterInfo
    {
        /// <summary>The adapter's name (its connection).</summary>
        public string ServiceName { get; set; }
        /// <summary>The adapter's description (its device).</summary>
        public string Description { get; set; }
        public string MacAddress { get; set; }
        public bool? IsDhcpEnabled { get; set; }
        public string[] ConfIpAddresses { get; set; }
        public string[] ConfIpSubnets { get; set; }
        public string[] ConfDefaultIpGateways { get; set; }
        public string[] ConfDnsServers { get; set; }

        /// <summary>The addresses the adapter has now, with their masks, gateways and DNS servers.</summary>
        public string[] IpAddresses { get; set; }
        public string[] IpSubnets { get; set; }
        public string[] DefaultIpGateways { get; set; }
        public string[] DnsServers { get; set; }
    }

    /// <summary>Sets a network adapter of the server machine; the server then restarts.</summary>
    [Serializable]
    public class SetNetworkAdapterRequest : ServerRequest
    {
        public SetNetworkAdapterRequest(string serverUrl, AuthInfo authInfo, NetworkAdapterInfo adapterInfo)
            : base(serverUrl, authInfo)
        {
            AdapterInfo = adapterInfo;
        }

        public NetworkAdapterInfo AdapterInfo { get; set; }
    }

    /// <summary>Asks for the drives of the server machine (List&lt;DriveHardware&gt;), or formats one and then asks.</summary>
    [Serializable]
    public class DriveHardwareRequest : ServerRequest
    {
        public enum SetDriveHardwaresAction
        {
            GetHardwares,
            Format
        }

        public DriveHardwareRequest(string serverUrl, AuthInfo authInfo, SetDriveHardwaresAction action, string driveName)
            : base(serverUrl, authInfo)
        {
            Action = action;
            DriveName = driveName;
        }

        public SetDriveHardwaresAction Action { get; set; }

        public string DriveName { get; set; }
    }

    /// <summary>A drive of the server machine, with its partitions.</summary>
    [Serializable]
    public class DriveHardware
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public List<DrivePartition> Partitions { get; set; }
        public string Format { get; set; }
        public bool IsReady { get; set; }
        public long TotalSize { get; set; }
        public long AvailableFreeSpace { get; set; }
    }

    /// <summary>A partition of a drive: where it is mounted, and whether the machine boots from it.</summary>
    [Serializable]
    public class DrivePartition
    {
        public string Mountpoint { get; set; }
        public bool IsBoot { get; set; }
    }

    /// <summary>Sent now and then while a long job of a streamed request runs.</summary>
    [Serializable]
    public class KeepAliveEvent
    {
    }

    /// <summary>The programs that a client downloads from the server to update itself.</summary>
    public enum UpdateType
    {
        Client,
        Player
    }

    /// <summary>Asks for a program of the client update package; the answer is a stream of FileChunk.</summary>
    [Serializable]
    public class DownloadUpdateRequest : ServerRequest
    {
        public DownloadUpdateRequest(string serverUrl, UpdateType updateType)
            : base(serverUrl)
        {
            UpdateType = updateType;
        }

        public UpdateType UpdateType { get; set; }
    }

    /// <summary>A piece of a file at an offset.</summary>
    [Serializable]
    public class FileChunk
    {
        public byte[] Chunk { get; set; }
        public long FileSize { get; set; }
        public int Offset { get; set; }
    }

    /// <summary>Ends the program as it is (its process), with the exit code.</summary>
    public static class ApplicationLifetime
    {
        public static void Exit2(int exitCode)
        {
            Environment.Exit(exitCode);
        }
    }
    /// <summary>
    /// Adds an archive drive to the server, restores one, or deletes one: the server checks the drive's folder and its
    /// logic drive file (ArchiveLogicDrive.xml) and answers with CheckLogicDriveAnswer (KeepAliveEvent while it deletes).
    /// </summary>
    [Serializable]
    public class CheckLogicDriveRequest : ServerRequest
    {
        public enum CheckLogicDriveRequestType
        {
            Add,
            Delete,
            TryToRestore,
            Check,
            Send,
        }

        public enum CheckLogicDriveAnswerResult
        {
            Wait,
            CheckPassed,
            DriveAdded,
            DriveDuplicate,
            DriveAdditionNotRequired,
            DriveCannotBeConnectedToArchive,
            DriveNotExist,
            DriveNotExists,
            DriveNotDeleted,
            WrongDrivePath,
            DiveWithNotUniqueId,
            ArchiveIdNotMatchConfigIdAndNextArchivesNotExists,
            DiveWithStrangeArchiveFiles,
            DiveWithForeignArchiveFile,
        }

        /// <summary>The server's answer: what was asked, what came of it, and the id of the drive it added.</summary>
        [Serializable]
        public class CheckLogicDriveAnswer
        {
            public CheckLogicDriveAnswer(CheckLogicDriveRequestType requestType, CheckLogicDriveAnswerResult result)
                : this(requestType, result, Guid.Empty)
            {
            }

            public CheckLogicDriveAnswer(CheckLogicDriveRequestType requestType, CheckLogicDriveAnswerResult result, Guid driveId)
            {
                checkLogicDriveRequestType = requestType;
                checkLogicDriveAnswerResult = result;
                newDriveId = driveId;
            }

            public CheckLogicDriveRequestType checkLogicDriveRequestType;
            public CheckLogicDriveAnswerResult checkLogicDriveAnswerResult;
            public Guid newDriveId;
        }

        public CheckLogicDriveRequest(string serverUrl, AuthInfo authInfo, Gardalor.Config.ArchiveDriveSettings drive, CheckLogicDriveRequestType requestType)
            : base(serverUrl, authInfo)
        {
            this.drive = drive;
            checkLogicDriveRequestType = requestType;
        }

        public Gardalor.Config.ArchiveDriveSettings drive;
        public CheckLogicDriveRequestType checkLogicDriveRequestType;
    }
}
