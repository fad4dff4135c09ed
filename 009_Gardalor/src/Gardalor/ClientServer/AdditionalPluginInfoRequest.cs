using System;

namespace Gardalor.ClientServer
{
    /// <summary>The additional information of an analysis plug-in on the server (its analyst's GetAdditionalInfo), asked by the plug-in's settings.</summary>
    [Serializable]
    public class AdditionalPluginInfoRequest : ServerRequest
    {
        public AdditionalPluginInfoRequest(string serverUrl, AuthInfo authInfo, Guid pluginId)
            : base(serverUrl, authInfo)
        {
            PluginId = pluginId;
        }

        public Guid PluginId { get; set; }
    }

    /// <summary>The client's way to a server: sends a request and returns its answer.</summary>
    public static class ClientProxy
    {
        public static object SendServerRequest(ServerRequest request)
        {
            return ServerRequestSender.Send(request);
        }
    }
}
