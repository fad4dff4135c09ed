extern alias client023;

using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.IpDevices.NetworkPorts;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Libraries16
{
    using ChannelDescriptor = client023::ChannelDescriptor;
    using DeviceCapabilities = client023::DeviceCapabilities;
    // 036 holds another VideoStreamFormats.
    using VideoStreamFormats = Gardalor.Config.VideoStreamFormats;

    public class DeviceCapabilities023Tests
    {
        private static readonly Guid Dvr = Guid.NewGuid();
        private static readonly Guid Camera = Guid.NewGuid();

        private class Channel : ChannelDescriptor
        {
            public Dictionary<int, ExternalNetworkPortInfo> ExternalNetworkPorts { get; set; }
        }

        private static MediaStream_RegInfo Stream(Guid type, VideoStreamFormats format, ChannelStreamTypes streams, NetworkConnectionTypes connection)
        {
            return new MediaStream_RegInfo
            {
                DeviceTypeGuid = type, StreamFormat = format, ConnectionType = connection,
                Capabilities = new MediaStream_Capabilities { SupportedStreamTypes = streams }
            };
        }

        private static DeviceRegistry Registry()
        {
            var registry = new DeviceRegistry();
            registry.DevTypes[Dvr] = new DevType_RegInfo
            {
                DeviceTypeGuid = Dvr, DevTypeBrandName = "Brand", DevTypeModelName = "R16",
                Capabilities = DevType_Capabilities.DeviceIsDvr | DevType_Capabilities.SupportsCameras | DevType_Capabilities.SupportsPtz
                               | DevType_Capabilities.SupportsArchive | DevType_Capabilities.ExternalNetworkPortsRequired,
                ExternalNetworkPortDescriptors = new List<ExternalNetworkPortDescriptor> { new ExternalNetworkPortDescriptor(1, 554, "rtsp"), new ExternalNetworkPortDescriptor(2, 8000, "ctl") },
            };
            registry.RtfrReferences[Dvr] = new Dictionary<VideoStreamFormats, MediaStream_RegInfo>
            {
                { VideoStreamFormats.H264, Stream(Dvr, VideoStreamFormats.H264, ChannelStreamTypes.MainVideo | ChannelStreamTypes.AlternativeVideo | ChannelStreamTypes.MainSound | ChannelStreamTypes.MotionDetection, NetworkConnectionTypes.TCP) },
                { VideoStreamFormats.MJPEG, Stream(Dvr, VideoStreamFormats.MJPEG, ChannelStreamTypes.MainVideo, NetworkConnectionTypes.HTTP) },
            };
            registry.DevTypes[Camera] = new DevType_RegInfo { DeviceTypeGuid = Camera, Capabilities = DevType_Capabilities.SupportsCameras };
            registry.RtfrReferences[Camera] = new Dictionary<VideoStreamFormats, MediaStream_RegInfo>
            {
                { VideoStreamFormats.MJPEG, Stream(Camera, VideoStreamFormats.MJPEG, ChannelStreamTypes.MainVideo | ChannelStreamTypes.IO, NetworkConnectionTypes.HTTP) },
            };
            return registry;
        }

        [Fact]
        public void Capabilities_of_a_registered_device_type_are_answered()
        {
            var capabilities = new DeviceCapabilities(Registry());

            Assert.True(capabilities.DeviceIsDvr(Dvr));
            Assert.False(capabilities.DeviceIsDvr(Camera));
            Assert.True(capabilities.PtzIsSupported(Dvr));
            Assert.True(capabilities.ArchiveIsSupported(Dvr));
            Assert.False(capabilities.PanoramicModesAreSupported(Dvr));
            Assert.Equal("R16", capabilities.GetDeviceModelName(Dvr));
            Assert.Equal(new List<VideoStreamFormats> { VideoStreamFormats.H264, VideoStreamFormats.MJPEG }, capabilities.GetMainVideoStreamFormats(Dvr));
            Assert.Equal(new List<VideoStreamFormats> { VideoStreamFormats.H264 }, capabilities.GetAltVideoStreamFormats(Dvr));
            Assert.True(capabilities.MotionDetectionIsSupported(Dvr));
            Assert.False(capabilities.IoIsSupported(Dvr));
            Assert.True(capabilities.IoIsSupported(Camera));
            Assert.True(capabilities.MainSoundIsSupported(Dvr, VideoStreamFormats.H264));
            Assert.False(capabilities.AltSoundIsSupported(Dvr, VideoStreamFormats.H264));
            Assert.Equal(NetworkConnectionTypes.HTTP, capabilities.TryFindNetworkConnectionType(Dvr, VideoStreamFormats.MJPEG));
            Assert.Null(capabilities.TryFindNetworkConnectionType(Dvr, VideoStreamFormats.Hevc));
            Assert.Equal("TCP", capabilities.GetMainConnectionTypeDescription(Dvr, VideoStreamFormats.H264));

            var ports = capabilities.GetExternalNetworkPorts(Dvr, new Channel { ExternalNetworkPorts = new Dictionary<int, ExternalNetworkPortInfo> { { 2, new ExternalNetworkPortInfo(9000, true) } } });
            Assert.Equal(554, ports[1].PortValue);
            Assert.Equal(9000, ports[2].PortValue);
            Assert.Empty(capabilities.GetExternalNetworkPorts(Camera, new Channel()));   // the type needs no external ports
        }

        [Fact]
        public void An_unknown_device_type_supports_nothing()
        {
            var capabilities = new DeviceCapabilities(Registry());
            var unknown = Guid.NewGuid();
            Assert.False(capabilities.DeviceIsDvr(unknown));
            Assert.False(capabilities.MotionDetectionIsSupported(unknown));
            Assert.Empty(capabilities.GetMainVideoStreamFormats(unknown));
            Assert.Empty(capabilities.GetExternalNetworkPortDescriptors(unknown));
            Assert.Equal(string.Empty, capabilities.GetDeviceBrandName(unknown));
            Assert.Empty(capabilities.GetPanoramicModes(unknown));
        }

        [Fact]
        public void An_unknown_device_type_has_no_storage_type()
        {
            Assert.Equal(default(DeviceStorageType), new DeviceCapabilities(Registry()).GetDeviceStorageType(Guid.NewGuid()));
        }
    }
}
