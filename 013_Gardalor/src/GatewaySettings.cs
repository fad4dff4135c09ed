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
            HighResolution = new GatewayResolution(1280, 720) { Type = ResolutionTypes.High };
            MiddleResolution = new GatewayResolution(640, 360) { Type = ResolutionTypes.Middle };
            LowResolution = new GatewayResolution(320, 180) { Type = ResolutionTypes.Low };
        }

        /// <summary>The gateway's HTTP port.</summary>
        public int Port { get; set; }

        /// <summary>The server refuses the gateway's routes.</summary>
        public bool ForbidGateway { get; set; }

        /// <summary>The server redirects clients to the gateway instead of relaying its answers.</summary>
        public bool ForbidProxy { get; set; }

        public bool IsMobilePushEnabled { get; set; }

        /// <summary>The gateway holds its CPU use under this percentage (null or 0: no limit).</summary>
        public int? CpuUsageLimit { get; set; }

        /// <summary>The size levels that the gateway encodes live video to; a client gets the nearest to its request.</summary>
        public GatewayResolution HighResolution { get; set; }

        public GatewayResolution MiddleResolution { get; set; }

        public GatewayResolution LowResolution { get; set; }

        /// <summary>Frame rate limit of the single-frame (site) encoders, null for none.</summary>
        public int? FpsLimit { get; set; }

        public bool UsePFrames { get; set; }
    }
}
