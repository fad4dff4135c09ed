using System;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.ClientServer;

namespace Gardalor.ClientServer
{
    /// <summary>A proxied request streamed by the server: it answers with the frames of the sub-request's stream.</summary>
    [Serializable]
    public class ProxyServerStreamedRequest : ServerRequest
    {
        public ProxyServerStreamedRequest(string serverUrl, ServerRequest subRequest)
            : base(serverUrl, subRequest.ChannelId, subRequest.AuthInfo)
        {
            SubRequest = subRequest;
        }

        public ServerRequest SubRequest { get; set; }
    }

    /// <summary>Frames of a device's own archive, proxied through the channel's server.</summary>
    [Serializable]
    public class ProxyDeviceArchiveFramesRequest : ServerRequest
    {
        public ProxyDeviceArchiveFramesRequest(string serverUrl, Guid channelId, AuthInfo authInfo)
            : base(serverUrl, channelId, authInfo)
        {
        }
    }

    /// <summary>Fragments of a device's own archive, proxied through the channel's server.</summary>
    [Serializable]
    public class ProxyDeviceArchiveFragmentsRequest : ServerRequest
    {
        public ProxyDeviceArchiveFragmentsRequest(string serverUrl, Guid channelId, AuthInfo authInfo)
            : base(serverUrl, channelId, authInfo)
        {
        }
    }
}

namespace Gardalor.Archiving.InteractiveSearch
{
    /// <summary>An interactive archive search over the channels of its parameters.</summary>
    [Serializable]
    public class InteractiveSearchRequest : ServerRequest
    {
        public InteractiveSearchRequest(string serverUrl, AuthInfo authInfo, InteractiveSearchParams searchParams)
            : base(serverUrl, authInfo)
        {
            SearchParams = searchParams;
        }

        public InteractiveSearchParams SearchParams { get; set; }
    }
}

namespace Gardalor.Analysis.CrossCameraTracking
{
    /// <summary>Where a cross-camera tracking starts: the channel of the tracked object.</summary>
    [Serializable]
    public class CrossCameraTrackingParameters
    {
        public Guid ChannelId { get; set; }
    }

    [Serializable]
    public class CrossCameraTrackingStartRequest : ServerRequest
    {
        public CrossCameraTrackingStartRequest(string serverUrl, AuthInfo authInfo, CrossCameraTrackingParameters parameters)
            : base(serverUrl, parameters.ChannelId, authInfo)
        {
            Parameters = parameters;
        }

        public CrossCameraTrackingParameters Parameters { get; set; }
    }

    /// <summary>A step of a cross-camera tracking: a search over the channels of its parameters.</summary>
    [Serializable]
    public class CrossCameraTrackingProcessStepRequest : ServerRequest
    {
        public CrossCameraTrackingProcessStepRequest(string serverUrl, AuthInfo authInfo, InteractiveSearchParams searchParams)
            : base(serverUrl, authInfo)
        {
            SearchParams = searchParams;
        }

        public InteractiveSearchParams SearchParams { get; set; }
    }
}
