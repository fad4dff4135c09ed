using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.IpDevices.NetworkPorts;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Configurator005a
{
    /// <summary>
    /// The camera editors' questions about a device type (DeviceInfoProvider), answered from what the device plug-ins
    /// registered in the client's plug-in host: capabilities, the streams with their formats and sound, the external ports.
    /// </summary>
    public class DeviceInfoTests : IDisposable
    {
        private readonly Guid _camera = Guid.NewGuid();
        private readonly List<MediaStream_RegInfo> _streams = new List<MediaStream_RegInfo>();

        public DeviceInfoTests()
        {
            PluginManager.Instance.RegisterDevType(new DevType_RegInfo
            {
                DeviceTypeGuid = _camera,
                DevTypeBrandName = "ACME",
                DevTypeModelName = "Cam 1",
                Capabilities = DevType_Capabilities.SupportsCameras | DevType_Capabilities.SupportsPtz | DevType_Capabilities.SupportsAlternativeVideoStream,
                ExternalNetworkPortDescriptors = new List<ExternalNetworkPortDescriptor>
                {
                    new ExternalNetworkPortDescriptor(1, 554, "Rtsp", "RtspComment"),
                    new ExternalNetworkPortDescriptor(2, 80, "Http", "HttpComment")
                }
            });
            AddStream(VideoStreamFormats.H264, NetworkConnectionTypes.RTPoverTCP, ChannelStreamTypes.MainVideo | ChannelStreamTypes.MainSound);
            AddStream(VideoStreamFormats.MJPEG, NetworkConnectionTypes.HTTP, ChannelStreamTypes.AlternativeVideo);
        }

        public void Dispose()
        {
            PluginManager.Instance.DeviceTypes.Remove(_camera);
            foreach (var stream in _streams)
                PluginManager.Instance.MediaStreams.Remove(stream);
        }

        private void AddStream(VideoStreamFormats format, NetworkConnectionTypes connection, ChannelStreamTypes kinds)
        {
            var stream = new MediaStream_RegInfo
            {
                DeviceTypeGuid = _camera,
                StreamFormat = format,
                ConnectionType = connection,
                Capabilities = new MediaStream_Capabilities { SupportedStreamTypes = kinds, SupportedDeviceParameters = new[] { DeviceParameters.Resolution, DeviceParameters.FramesPerSecond } }
            };
            _streams.Add(stream);
            PluginManager.Instance.RegisterMediaStreamInfo(stream);
        }

        [Fact]
        public void CameraEditor_AnswersFromTheRegisteredDeviceType()
        {
            var provider = new DeviceInfoProvider();

            Assert.Equal("ACME", provider.GetDeviceBrandName(_camera));
            Assert.True(provider.PtzIsSupported(_camera));
            Assert.False(provider.IoIsSupported(_camera));
            Assert.True(provider.OnlyCamerasAreSupported(_camera));
            Assert.True(provider.MainSoundIsSupported(_camera, VideoStreamFormats.H264));
            Assert.False(provider.MainSoundIsSupported(_camera, VideoStreamFormats.MJPEG));
            Assert.Equal(VideoStreamFormats.MJPEG, Assert.Single(provider.GetAltVideoStreamFormats(_camera)));
            Assert.Equal("RTP over TCP", provider.GetMainConnectionTypeDescription(_camera, VideoStreamFormats.H264));
            Assert.Equal(DeviceParameters.Resolution | DeviceParameters.FramesPerSecond,
                provider.GetDeviceParametersMap(_camera)[StreamTypes.MainStream][VideoStreamFormats.H264]);
            Assert.False(provider.PtzIsSupported(Guid.NewGuid()));
        }

        [Fact]
        public void ExternalPorts_KeepTheChannelsOwnValues_TheOthersTakeTheirDefaults()
        {
            var channel = new SecChannel { DevTypeId = _camera };
            channel.ExternalNetworkPorts[1] = new ExternalNetworkPortInfo(8554, true);

            var ports = new DeviceInfoProvider().GetExternalNetworkPorts(_camera, new ChannelConnectionSettings(channel));

            Assert.Equal(8554, ports[1].PortValue);
            Assert.True(ports[1].IsExternallyDefined);
            Assert.Equal(80, ports[2].PortValue);
            Assert.False(ports[2].IsExternallyDefined);
        }
    }
}
