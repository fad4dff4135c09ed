using System;
using System.IO;
using System.Xml.Serialization;
using Gardalor.Server;

namespace Gardalor.ServerUpdate
{
    /// <summary>Where a server is in the update of its version (ServerUpdateInfo.ServerUpdateState).</summary>
    public enum ServerUpdateStates
    {
        None,
        BaseVersion,
        UpdateExist,
        ReadyToDownload,
        Downloading,
        Downloaded,
        ReadyToInstall,
        ReadyToUpdateProcess,
        Installing,
        Updating,
        Running,
        Revert,
        Reverting,
        Undoing,
        Reboot,
        NotExist,
        BackupCreationError,
        Error,
    }

    /// <summary>The last error of an update or revert on a server.</summary>
    public enum ServerUpdateErrors
    {
        None,
        NoError = None,
        Unknown,
        InstallFailed,
        RevertFailed,
        ServerNotRevertable,
        UpdatePackageInvalid,
        ServiceStartFailed,
        UpdateProcessFailed,
        UpdatePacketCorrupted,
        UpdatePacketAlreadyStarted,
        ErrorAlreadyStarted,
        ErrorStopServer,
        ErrorCreateBackup,
        ErrorLaunchProgramm,
        ErrorLaunchUpdaterAfterClientUpdate,
    }

    /// <summary>The update state of one server, as GetServerUpdateInfoRequest answers it.</summary>
    [Serializable]
    public class ServerUpdateInfo
    {
        public Guid ServerId { get; set; }

        public string ServerName { get; set; }

        public string ServerVersion { get; set; }

        public ServerType ServerType { get; set; }

        public ServerUpdateStates ServerUpdateState { get; set; }

        public string DownloadedUpdateVersion { get; set; }

        public string RevertVersion { get; set; }

        public bool IsRevertPossible { get; set; }

        public ServerUpdateErrors Error { get; set; }

        /// <summary>The server is older than the update service (it answers only ServerInfoRequest).</summary>
        public bool IsServerOld { get; set; }

        /// <summary>The server answers ServerInfoRequest but not the update state.</summary>
        public bool IsServerProblems { get; set; }
    }

    /// <summary>
    /// What an update package holds: the server type it is for and the version. Its text form
    /// ("&lt;server type&gt;_&lt;version&gt;") names the package files; its XML form is the metadata file inside.
    /// </summary>
    [Serializable]
    public class UpdatePackageMetadata
    {
        public ServerType ServerType { get; set; }

        public string Version { get; set; }

        public override string ToString()
        {
            return ServerType + "_" + Version;
        }

        public static bool TryCreateFromString(string text, out UpdatePackageMetadata metadata)
        {
            metadata = null;
            var index = (text ?? string.Empty).LastIndexOf('_');
            ServerType serverType;
            if (index < 0 || !ServerType.TryParse(text.Substring(0, index), out serverType))
                return false;
            metadata = new UpdatePackageMetadata { ServerType = serverType, Version = text.Substring(index + 1) };
            return true;
        }

        public string ToXmlString()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(UpdatePackageMetadata)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        public static UpdatePackageMetadata CreateFromXmlString(string xml)
        {
            using (var reader = new StringReader(xml))
                return (UpdatePackageMetadata)new XmlSerializer(typeof(UpdatePackageMetadata)).Deserialize(reader);
        }
    }
}

namespace Gardalor.ServerUpdate.Requests
{
    using Gardalor.ClientServer;

    /// <summary>Pushes an update package to the server, piece by piece (FileTransmitter).</summary>
    [Serializable]
    public class PushServerUpdatePacketRequest : FileTransmitRequest
    {
        public PushServerUpdatePacketRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Asks the server to install the update package it holds.</summary>
    [Serializable]
    public class RunServerUpdateRequest : ServerRequest
    {
        public RunServerUpdateRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Asks the server to go back to the version before its last update.</summary>
    [Serializable]
    public class RunServerRevertRequest : ServerRequest
    {
        public RunServerRevertRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Asks the server for its ServerUpdateInfo.</summary>
    [Serializable]
    public class GetServerUpdateInfoRequest : ServerRequest
    {
        public GetServerUpdateInfoRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }
}
