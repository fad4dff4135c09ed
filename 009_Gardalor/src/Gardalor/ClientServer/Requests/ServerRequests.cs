using System;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    // The typed requests that 009's processors serve, with the fields that the processors read. Each is
    // serialized by the client and routed by its type (see RequestProcessorDispatcher).

    /// <summary>Asks for the server's information (ServerInfoEx).</summary>
    [Serializable]
    public class ServerInfoRequest : ServerRequest
    {
        public ServerInfoRequest(string serverUrl) : base(serverUrl) { }
    }

    /// <summary>Asks whether the server runs (ServerIsAvailableInfo).</summary>
    [Serializable]
    public class ServerIsAvailableRequest : ServerRequest
    {
        public ServerIsAvailableRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>The answer to ServerIsAvailableRequest.</summary>
    [Serializable]
    public class ServerIsAvailableInfo
    {
        public Guid ServerId { get; set; }

        /// <summary>True only while the server is started.</summary>
        public bool IsActive { get; set; }

        public bool IsApplyingSingleServerConfig { get; set; }
    }

    /// <summary>Asks for the settings that the server runs with (ServerSettings).</summary>
    [Serializable]
    public class ServerSettingsRequest : ServerRequest
    {
        public ServerSettingsRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Asks the server to set its clock from the client's machine.</summary>
    [Serializable]
    public class SyncTimeRequest : ServerRequest
    {
        public SyncTimeRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Asks the server to leave its blocked state; it restarts.</summary>
    [Serializable]
    public class UnblockServerRequest : ServerRequest
    {
        public UnblockServerRequest(string serverUrl) : base(serverUrl) { }
    }

    /// <summary>Keeps a client's session alive.</summary>
    [Serializable]
    public class ClientSessionKeepAliveRequest : ServerRequest
    {
        public ClientSessionKeepAliveRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Reads or sets the server's clock; the answer is the server's time (McTimeStatus).</summary>
    [Serializable]
    public class SetOrGetTimeRequest : ServerRequest
    {
        public enum SetOrGetTimeAction
        {
            Get,
            Set,
        }

        /// <summary>The server's clock.</summary>
        [Serializable]
        public class McTimeStatus
        {
            public long UtcTicks { get; set; }

            public bool IsDaylightSavingTime { get; set; }

            public TimeSpan UtcOffset { get; set; }
        }

        public SetOrGetTimeRequest(string serverUrl, AuthInfo authInfo, SetOrGetTimeAction action, long setTimeInUtcTicks)
            : base(serverUrl, authInfo)
        {
            Action = action;
            SetTimeInUtcTicks = setTimeInUtcTicks;
        }

        public SetOrGetTimeAction Action { get; set; }

        public long SetTimeInUtcTicks { get; set; }
    }

    /// <summary>A command to the server's machine: restart, shut down, install a licence.</summary>
    [Serializable]
    public class NvrCommandsRequest : ServerRequest
    {
        public enum CommandType
        {
            Restart,
            Shutdown,
            Restart2,
            UpdateLicense,
        }

        public NvrCommandsRequest(string serverUrl, AuthInfo authInfo, CommandType commandType, byte[] bytes)
            : base(serverUrl, authInfo)
        {
            CommandType1 = commandType;
            Bytes = bytes;
        }

        /// <summary>A command without a file (a restart).</summary>
        public NvrCommandsRequest(string serverUrl, AuthInfo authInfo, CommandType commandType)
            : this(serverUrl, authInfo, commandType, null)
        {
        }

        public CommandType CommandType1 { get; set; }

        /// <summary>The licence file for UpdateLicense.</summary>
        public byte[] Bytes { get; set; }
    }

    /// <summary>Shows a message of a channel in the clients' alarm monitors.</summary>
    [Serializable]
    public class ShowInAlarmMonitorRequest : ServerRequest
    {
        public ShowInAlarmMonitorRequest(string serverUrl, AuthInfo authInfo, Guid chId, string msg)
            : base(serverUrl, chId, authInfo)
        {
            ChId = chId;
            Msg = msg;
        }

        public Guid ChId { get; set; }

        public string Msg { get; set; }
    }

    /// <summary>
    /// Asks for the server's logs as one zip file. The answer is a stream of Status values while the zip is made,
    /// then Packets of the file, the last one marked IsLast (or a Status Error).
    /// </summary>
    [Serializable]
    public class GetLogsRequest : ServerRequest
    {
        public enum Status
        {
            Preparing,
            ReadyToSend,
            Error,
        }

        /// <summary>A piece of the zip file at offset; the client reads its public fields.</summary>
        [Serializable]
        public class Packet
        {
            public long offset;
            public bool isLast;
            public byte[] bytes;

            public Packet(long offset, bool isLast, byte[] bytes)
            {
                this.offset = offset;
                this.isLast = isLast;
                this.bytes = bytes;
            }
        }

        /// <param name="offset">Where in the zip file the client wants the answer to begin.</param>
        public GetLogsRequest(string serverUrl, AuthInfo authInfo, long offset)
            : base(serverUrl, authInfo)
        {
            Offset = offset;
        }

        public long Offset { get; set; }
    }
}
