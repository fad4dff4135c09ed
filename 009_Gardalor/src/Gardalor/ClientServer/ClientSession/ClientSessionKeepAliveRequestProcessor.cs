
/*
 * Handles the client session keep-alive request by doing nothing. Its registration attribute
 * requires authentication and a license, but neither config nor a matching version.
 */
#region ClientSessionKeepAliveRequestProcessor

namespace Gardalor.ClientServer.ClientSession
{
    [RequestProcessorRegInfoAttribute(NeedAuth = true, NeedConfig = false, NeedLicense = true, NeedSameVersion = false)]
    class ClientSessionKeepAliveRequestProcessor : RequestProcessor<ClientSessionKeepAliveRequest>
    {
        protected override void ProcessRequestInternal(ClientSessionKeepAliveRequest request)
        {
        }
    }
} 
#endregion
