using System;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Base of the typed requests that clients send to a server: the server's address, the channel the request
    /// is about (Guid.Empty when none) and the caller's credentials. The dispatcher picks the processor by the
    /// request's type.
    /// </summary>
    [Serializable]
    public abstract class ServerRequest
    {
        protected ServerRequest(string serverUrl)
            : this(serverUrl, Guid.Empty, null)
        {
        }

        protected ServerRequest(string serverUrl, AuthInfo authInfo)
            : this(serverUrl, Guid.Empty, authInfo)
        {
        }

        protected ServerRequest(string serverUrl, Guid channelId, AuthInfo authInfo)
        {
            ServerUrl = serverUrl;
            ChannelId = channelId;
            AuthInfo = authInfo;
        }

        public string ServerUrl { get; set; }

        public Guid ChannelId { get; set; }

        public AuthInfo AuthInfo { get; set; }

        /// <summary>The client's version, checked against the server's for processors with NeedSameVersion.</summary>
        public string ClientVersion { get; set; }

        /// <summary>How long the client waits for the answer, in ms (0: the client's default).</summary>
        public int TimeoutMs { get; set; }
    }
}
