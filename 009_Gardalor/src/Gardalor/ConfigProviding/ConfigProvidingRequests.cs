using System;
using Gardalor.ClientServer;
using Gardalor.Config;

namespace Gardalor.ConfigProviding.Requests
{
    // The requests of a config provider (ConfigProviderRequestSender) to a server of the system: the server
    // answers from the system's config storage, or forwards to it.

    /// <summary>The whole configuration of the system, for a user who may configure it. Answer: CommonConfig.</summary>
    [Serializable]
    public class GetFullConfigRequest : ServerRequest
    {
        public GetFullConfigRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>The id of the server that holds the config storage. Answer: Guid.</summary>
    [Serializable]
    public class GetStorageIdRequest : ServerRequest
    {
        public GetStorageIdRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>The address of the server that holds the config storage. Answer: string.</summary>
    [Serializable]
    public class GetStorageUrlRequest : ServerRequest
    {
        public GetStorageUrlRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Whether the storage answers the server. Answer: StorageStatus.</summary>
    [Serializable]
    public class GetStorageStatusRequest : ServerRequest
    {
        public GetStorageStatusRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>The revision of the stored configuration (SingleServer: of the server's own copy). Answer: CommonConfigInfo.</summary>
    [Serializable]
    public class GetCommonConfigInfoRequest : ServerRequest
    {
        public GetCommonConfigInfoRequest(string serverUrl, AuthInfo authInfo, bool singleServer) : base(serverUrl, authInfo)
        {
            SingleServer = singleServer;
        }

        public bool SingleServer { get; set; }
    }

    /// <summary>When each server last reached the storage. Answer: TimedServersConnectionsInfo.</summary>
    [Serializable]
    public class GetTimedServersConnectionsInfoRequest : ServerRequest
    {
        public GetTimedServersConnectionsInfoRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Stores the configuration (refused when its RevId is not the stored one).</summary>
    [Serializable]
    public class SaveConfigRequest : ServerRequest
    {
        public SaveConfigRequest(string serverUrl, AuthInfo authInfo, CommonConfig config) : base(serverUrl, authInfo)
        {
            Config = config;
        }

        public CommonConfig Config { get; set; }
    }

    /// <summary>Stores the image of a plan.</summary>
    [Serializable]
    public class SavePlanRequest : ServerRequest
    {
        public SavePlanRequest(string serverUrl, AuthInfo authInfo, byte[] image, Guid imageId) : base(serverUrl, authInfo)
        {
            Image = image;
            ImageId = imageId;
        }

        public byte[] Image { get; set; }

        public Guid ImageId { get; set; }
    }

    /// <summary>The image of a plan. Answer: byte[].</summary>
    [Serializable]
    public class GetPlanRequest : ServerRequest
    {
        public GetPlanRequest(string serverUrl, AuthInfo authInfo, Guid imageId) : base(serverUrl, authInfo)
        {
            ImageId = imageId;
        }

        public Guid ImageId { get; set; }
    }

    /// <summary>Changes the address (Ip, else Port) of a server of the system.</summary>
    [Serializable]
    public class SaveServerAddressRequest : ServerRequest
    {
        public SaveServerAddressRequest(string serverUrl, AuthInfo authInfo, Guid serverId, string ip, int port) : base(serverUrl, authInfo)
        {
            ServerId = serverId;
            Ip = ip;
            Port = port;
        }

        public Guid ServerId { get; set; }

        /// <summary>The new host, or null when only the port changes.</summary>
        public string Ip { get; set; }

        /// <summary>The new port, or 0 when only the host changes.</summary>
        public int Port { get; set; }
    }

    /// <summary>Removes a server from the system.</summary>
    [Serializable]
    public class DetachServerRequest : ServerRequest
    {
        public DetachServerRequest(string serverUrl, AuthInfo authInfo, Guid serverId) : base(serverUrl, authInfo)
        {
            ServerId = serverId;
        }

        public Guid ServerId { get; set; }
    }

    /// <summary>Makes the server at StorageUrl (of id StorageId) the storage, from the configuration that the asked server keeps.</summary>
    [Serializable]
    public class EmergencyCreateStorageRequest : ServerRequest
    {
        public EmergencyCreateStorageRequest(string serverUrl, AuthInfo authInfo, string storageUrl, Guid storageId) : base(serverUrl, authInfo)
        {
            StorageUrl = storageUrl;
            StorageId = storageId;
        }

        public string StorageUrl { get; set; }

        public Guid StorageId { get; set; }
    }

    /// <summary>The asked server stops being a storage.</summary>
    [Serializable]
    public class DeactivateStorageRequest : ServerRequest
    {
        public DeactivateStorageRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Tells a server where its system's storage is (asked with the system's super user).</summary>
    [Serializable]
    public class ModifyStorageLocationRequest : ServerRequest
    {
        public ModifyStorageLocationRequest(string serverUrl, AuthInfo authInfo, AuthInfo superAuth, string storageUrl, Guid storageId, string initiatorName)
            : base(serverUrl, authInfo)
        {
            SuperAuth = superAuth;
            StorageUrl = storageUrl;
            StorageId = storageId;
            InitiatorName = initiatorName;
        }

        public AuthInfo SuperAuth { get; set; }

        public string StorageUrl { get; set; }

        public Guid StorageId { get; set; }

        public string InitiatorName { get; set; }
    }

    /// <summary>The video-wall configuration of the system (Config null: read it; else store it). Answer: VideowallConfig.</summary>
    [Serializable]
    public class VideowallConfigRequest : ServerRequest
    {
        public VideowallConfigRequest(string serverUrl, AuthInfo authInfo, Gardalor.ClientServer.Videowall.VideowallConfig config) : base(serverUrl, authInfo)
        {
            Config = config;
        }

        public Gardalor.ClientServer.Videowall.VideowallConfig Config { get; set; }
    }
}

namespace Gardalor.ConfigProviding.Requests.ConfigWriter
{
    /// <summary>Merges another system's configuration into the storage's (refused when one of its servers is in the storage's system).</summary>
    [Serializable]
    public class AttachSystemToStorageRequest : ServerRequest
    {
        public AttachSystemToStorageRequest(string serverUrl, AuthInfo authInfo, CommonConfig attachedConfig) : base(serverUrl, authInfo)
        {
            AttachedConfig = attachedConfig;
        }

        public CommonConfig AttachedConfig { get; set; }
    }
}

namespace Gardalor.ClientServer.FaceRecognitionLicense
{
    /// <summary>The largest face database that the licences of the system's servers allow. Answer: int.</summary>
    [Serializable]
    public class FaceRecognDatabaseSizeRequest : ServerRequest
    {
        public FaceRecognDatabaseSizeRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }
}

namespace Gardalor.ClientServer
{
    /// <summary>Whether a server belongs to the storage's system.</summary>
    [Serializable]
    public enum ServerAttachmentStatus
    {
        NotAttached,
        Attached
    }

    /// <summary>Whether a server is attached to the storage's system. Answer: Box of ServerAttachmentStatus.</summary>
    [Serializable]
    public class ServerAttachmentStatusRequest : ServerRequest
    {
        public ServerAttachmentStatusRequest(string serverUrl, AuthInfo authInfo, Guid serverId) : base(serverUrl, authInfo)
        {
            ServerId = serverId;
        }

        public Guid ServerId { get; set; }
    }

    /// <summary>A value as the one answer object of a streamed request, whose answers are objects (a value type is boxed in it).</summary>
    [Serializable]
    public class Box<T>
    {
        public Box(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    /// <summary>Sends a typed request and waits for its first answer; a refusal of the server is thrown.</summary>
    public static class ServerRequestSender
    {
        public static object Send(ServerRequest request)
        {
            return Send(request, 15000);
        }

        public static object Send(ServerRequest request, int timeoutMs)
        {
            using (var client = new ServerRequestClient(request) { TimeoutMs = timeoutMs })
                return client.Exec();
        }

        /// <summary>The request's first answer (the form in which the configurator sends one-off requests).</summary>
        public static object Process(this ServerRequest request)
        {
            return Send(request);
        }
    }
}

namespace Gardalor.ClientServer.Videowall
{
    /// <summary>The video-wall layout of a system, moved as a whole between systems.</summary>
    [Serializable]
    public class VideowallConfig
    {
        public byte[] Data { get; set; }
    }
}

namespace Gardalor.ClientServer
{
    /// <summary>The network adapters of the server machine with their addresses. Answer: List&lt;NetworkAdapterInfo&gt;.</summary>
    [Serializable]
    public class GetNetworkAdaptersRequest : ServerRequest
    {
        public GetNetworkAdaptersRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>The forms in which the configurator's older screens send a request: the answer, or the error as a value.</summary>
    public static class RequestSender
    {
        public static object SendServerRequest(ServerRequest request)
        {
            return ServerRequestSender.Send(request);
        }

        /// <summary>The error of the request, or null when the server carried it out.</summary>
        public static Exception SendRequest(ServerRequest request)
        {
            try
            {
                ServerRequestSender.Send(request);
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }

    /// <summary>Sends a request once (SendRequest), or holds one to ask its answer (GetResponse) until disposed.</summary>
    public class ServerRequestService : IDisposable
    {
        private readonly ServerRequest _request;

        public ServerRequestService(ServerRequest request)
        {
            _request = request;
        }

        public static object SendRequest(ServerRequest request)
        {
            return ServerRequestSender.Send(request);
        }

        public object GetResponse()
        {
            return ServerRequestSender.Send(_request);
        }

        public void Dispose()
        {
        }
    }
}
