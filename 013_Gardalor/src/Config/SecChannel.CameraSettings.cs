using System;
using System.Collections.Generic;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Config
{
    /// <summary>The ONVIF profile of a channel: the device's video configurations and the resolution chosen for each stream.</summary>
    [Serializable]
    public class OnvifSettings
    {
        public OnvifDeviceCapabilities DeviceCaps { get; set; }

        public OnvifVideoSourceResolution MainStreamResolution { get; set; }

        public string MainStreamResolutionToken { get; set; }

        public OnvifVideoSourceResolution AlternativeStreamResolution { get; set; }

        public string AlternativeStreamResolutionToken { get; set; }
    }

    /// <summary>How the server connects to a channel's camera (the older camera editor's first choice is Fast).</summary>
    public enum ChannelConnectionType
    {
        /// <summary>The device's own connection.</summary>
        Default = 0,
        Fast = 1
    }

    /// <summary>The settings of a channel's camera that the configurator's camera editors set.</summary>
    public partial class SecChannel
    {
        public ChannelConnectionType ConnectionType { get; set; }

        /// <summary>The main and alternative streams are taken from the camera apart, even where it could send them together.</summary>
        public bool ForceSplitStreams { get; set; }

        private Dictionary<int, ExternalNetworkPortInfo> _externalNetworkPorts = new Dictionary<int, ExternalNetworkPortInfo>();

        /// <summary>The camera's address as typed (host, host:port or a URL).</summary>
        public string AddressPoint { get; set; }

        /// <summary>The name of the camera's model as the editor chose it (beside its DevTypeId).</summary>
        public string DevModelName { get; set; }

        public bool IsNarrow { get; set; }

        public bool IsProxyEnabled { get; set; }

        public bool IsDoorphone { get; set; }

        public bool IsMultiChannelServer { get; set; }

        public int ChannelNum { get; set; }

        public bool IsIpv6Enabled { get; set; }

        public bool IsUseDXVA { get; set; }

        public bool IsIOEnabled { get; set; }

        public bool IsCamMDEnabled { get; set; }

        public bool IsSpecialRecorderLicense { get; set; }

        public int SoundVolume { get; set; }

        public PanoramicMode PanoramicMode { get; set; }

        public OnvifSettings OnvifSettings { get; set; }

        /// <summary>The camera's ports as seen from the server, by the port's key.</summary>
        public Dictionary<int, ExternalNetworkPortInfo> ExternalNetworkPorts
        {
            get { return _externalNetworkPorts ?? (_externalNetworkPorts = new Dictionary<int, ExternalNetworkPortInfo>()); }
            set { _externalNetworkPorts = value; }
        }
    }
}
