using System;

namespace Gardalor
{
    /// <summary>The settings of the mobile gateway that a server starts beside itself.</summary>
    [Serializable]
    public class GatewaySettings
    {
        public GatewaySettings()
        {
            Port = 8081;
        }

        /// <summary>The gateway's HTTP port.</summary>
        public int Port { get; set; }

        /// <summary>The server refuses the gateway's routes.</summary>
        public bool ForbidGateway { get; set; }

        /// <summary>The server redirects clients to the gateway instead of relaying its answers.</summary>
        public bool ForbidProxy { get; set; }

        public bool IsMobilePushEnabled { get; set; }
    }
}
