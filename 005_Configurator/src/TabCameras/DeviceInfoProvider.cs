using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Configurator.Common;
using RegStreamTypes = Gardalor.IpDevices.ChannelStreamTypes;

namespace Configurator
{
    /// <summary>What the sound settings ask of a device type: sound on a stream of a format.</summary>
    internal interface IDevInfoProviderSettings
    {
        bool MainSoundIsSupported(Guid devTypeId, VideoStreamFormats streamFormat);

        bool AltSoundIsSupported(Guid devTypeId, VideoStreamFormats streamFormat);
    }

    /// <summary>What the archive settings ask of a device type: its own archive (SD card) and how it can be read.</summary>
    internal interface IDeviceArchiveInfoProvider
    {
        bool ArchiveIsSupported(Guid devTypeId);

        bool SdVideoCorrectionIsSupported(Guid devTypeId);

        bool SdVideoStabilizationIsSupported(Guid devTypeId);

        bool StorageConcurrentAccessIsSupported(Guid devTypeId);

        double[] GetArchivePlaybackSpeeds(Guid devTypeId);

        DeviceStorageType GetDeviceStorageType(Guid devTypeId);
    }

    /// <summary>What the motion-detection settings ask of a device type.</summary>
    internal interface ISecChannelDeviceInformer
    {
        bool MotionDetectionIsSupported(Guid devTypeId);
    }

    /// <summary>What the camera editors ask of a device type (its registration by the device pack's plug-ins).</summary>
    internal interface IDeviceInfoProvider : IDevInfoProviderSettings, IDeviceArchiveInfoProvider, ISecChannelDeviceInformer
    {
        string GetDeviceBrandName(Guid devTypeId);

        string GetDeviceModelName(Guid devTypeId);

        bool AlternativeStreamIsSupported(Guid devTypeId);

        bool SoundIsSupported(Guid devTypeId);

        bool OutputSoundIsSupported(Guid devTypeId);

        bool PtzIsSupported(Guid devTypeId);

        bool IoIsSupported(Guid devTypeId);

        bool WasherIsSupported(Guid devTypeId);

        bool PanoramicModesAreSupported(Guid devTypeId);

        PanoramicMode[] GetPanoramicModes(Guid devTypeId);

        bool DeviceIsDvr(Guid devTypeId);

        bool DeviceIsVideoServer(Guid devTypeId);

        bool DeviceIsDoorphone(Guid devTypeId);

        bool OnlyCamerasAreSupported(Guid devTypeId);

        bool IsServerStartChannelFromOne(Guid devTypeId);

        List<VideoStreamFormats> GetMainVideoStreamFormats(Guid devTypeId);

        List<VideoStreamFormats> GetAltVideoStreamFormats(Guid devTypeId);

        NetworkConnectionTypes? TryFindNetworkConnectionType(Guid devTypeId, VideoStreamFormats streamFormat);

        string GetMainConnectionTypeDescription(Guid devTypeId, VideoStreamFormats streamFormat);

        Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> GetDeviceParametersMap(Guid devTypeId);

        Dictionary<int, ExternalNetworkPortInfo> GetExternalNetworkPorts(Guid devTypeId, IChannelConnectionSettings channelConnectionSettings);
    }

    /// <summary>The device-type questions of the stages that also configure analytics.</summary>
    internal interface IDevWithAnalystInfoProvider : IDeviceInfoProvider
    {
    }
}

namespace Configurator.Common
{
    /// <summary>The brands and models that the device pack registered.</summary>
    internal interface IAllDevicesInfo
    {
        List<string> GetDevBrandNames();

        /// <summary>The registered device types by id.</summary>
        Dictionary<Guid, DevType_RegInfo> GetDevModelReferences();

        /// <summary>The device types of a brand.</summary>
        List<Guid> GetModelsList(string brandName);
    }

    /// <summary>The device types that the client's plug-ins registered (PluginManager.DeviceTypes).</summary>
    internal class AllDevicesInfo : IAllDevicesInfo
    {
        public List<string> GetDevBrandNames()
        {
            return GetDevModelReferences().Values.Select(r => r.DevTypeBrandName).Where(b => !string.IsNullOrEmpty(b)).Distinct().ToList();
        }

        public Dictionary<Guid, DevType_RegInfo> GetDevModelReferences()
        {
            return PluginManager.Instance.DeviceTypes.Where(p => p.Key == p.Value.DeviceTypeGuid).ToDictionary(p => p.Key, p => p.Value);
        }

        public List<Guid> GetModelsList(string brandName)
        {
            return GetDevModelReferences().Values.Where(r => r.DevTypeBrandName == brandName).Select(r => r.DeviceTypeGuid).ToList();
        }
    }
}

/// <summary>
/// The answers about device types from their registrations (PluginManager: DeviceTypes with their capabilities,
/// MediaStreams with the formats, connection types and stream kinds of each device type). An unknown type supports nothing.
/// </summary>
internal class DeviceInfoProvider : Configurator.IDevWithAnalystInfoProvider
{
    private static DevType_RegInfo Find(Guid devTypeId)
    {
        DevType_RegInfo info;
        return PluginManager.Instance.DeviceTypes.TryGetValue(devTypeId, out info) ? info : null;
    }

    private static bool Has(Guid devTypeId, DevType_Capabilities capability)
    {
        var info = Find(devTypeId);
        return info != null && (info.Capabilities & capability) == capability;
    }

    private static IEnumerable<MediaStream_RegInfo> Streams(Guid devTypeId)
    {
        var info = Find(devTypeId);
        var id = info == null ? devTypeId : info.DeviceTypeGuid;
        return PluginManager.Instance.MediaStreams.Where(s => s.DeviceTypeGuid == id);
    }

    private static bool StreamHas(Guid devTypeId, RegStreamTypes kind, VideoStreamFormats? format = null)
    {
        return Streams(devTypeId).Any(s => (format == null || s.StreamFormat == format.Value)
            && (s.Capabilities.SupportedStreamTypes & kind) == kind);
    }

    public string GetDeviceBrandName(Guid devTypeId)
    {
        var info = Find(devTypeId);
        return info == null ? string.Empty : info.DevTypeBrandName;
    }

    public string GetDeviceModelName(Guid devTypeId)
    {
        var info = Find(devTypeId);
        return info == null ? string.Empty : info.DevTypeModelName;
    }

    public bool MainSoundIsSupported(Guid devTypeId, VideoStreamFormats streamFormat)
    {
        return StreamHas(devTypeId, RegStreamTypes.MainSound, streamFormat);
    }

    public bool AltSoundIsSupported(Guid devTypeId, VideoStreamFormats streamFormat)
    {
        return StreamHas(devTypeId, RegStreamTypes.AlternativeSound, streamFormat);
    }

    public bool SoundIsSupported(Guid devTypeId)
    {
        return StreamHas(devTypeId, RegStreamTypes.MainSound) || StreamHas(devTypeId, RegStreamTypes.AlternativeSound);
    }

    public bool OutputSoundIsSupported(Guid devTypeId)
    {
        var info = Find(devTypeId);
        return StreamHas(devTypeId, RegStreamTypes.OutputSound) || (info != null && (info.SupportedOutputSoundCodec != null || info.GetOutputSoundCodec != null));
    }

    public bool MotionDetectionIsSupported(Guid devTypeId)
    {
        return StreamHas(devTypeId, RegStreamTypes.MotionDetection);
    }

    public bool AlternativeStreamIsSupported(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsAlternativeVideoStream);
    }

    public bool ArchiveIsSupported(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsArchive);
    }

    public bool SdVideoCorrectionIsSupported(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsSDVideoCorrection);
    }

    public bool SdVideoStabilizationIsSupported(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsSDVideoStabilization);
    }

    public bool StorageConcurrentAccessIsSupported(Guid devTypeId)
    {
        return Find(devTypeId) != null && !Has(devTypeId, DevType_Capabilities.NotSupportsStorageConcurrentAccess);
    }

    public double[] GetArchivePlaybackSpeeds(Guid devTypeId)
    {
        var info = Find(devTypeId);
        return info == null || info.ArchivePlaybackSpeeds == null ? new double[0] : info.ArchivePlaybackSpeeds;
    }

    public DeviceStorageType GetDeviceStorageType(Guid devTypeId)
    {
        var info = Find(devTypeId);
        return info == null ? default(DeviceStorageType) : info.StorageType;
    }

    public bool PtzIsSupported(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsPtz);
    }

    public bool IoIsSupported(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsDigitalOutputs);
    }

    public bool WasherIsSupported(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsWasherAdjusting);
    }

    public bool PanoramicModesAreSupported(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsPanoramicCameras) && GetPanoramicModes(devTypeId).Length > 0;
    }

    public PanoramicMode[] GetPanoramicModes(Guid devTypeId)
    {
        var info = Find(devTypeId);
        return info == null || info.PanoramicModes == null ? new PanoramicMode[0] : info.PanoramicModes;
    }

    public bool DeviceIsDvr(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.DeviceIsDvr);
    }

    public bool DeviceIsVideoServer(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsCamerasAndServers);
    }

    public bool DeviceIsDoorphone(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsDoorphone);
    }

    public bool OnlyCamerasAreSupported(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.SupportsCameras) && !Has(devTypeId, DevType_Capabilities.SupportsCamerasAndServers);
    }

    public bool IsServerStartChannelFromOne(Guid devTypeId)
    {
        return Has(devTypeId, DevType_Capabilities.ServerStartChannelFromOne);
    }

    public List<VideoStreamFormats> GetMainVideoStreamFormats(Guid devTypeId)
    {
        return Streams(devTypeId).Where(s => (s.Capabilities.SupportedStreamTypes & RegStreamTypes.MainVideo) != 0)
            .Select(s => s.StreamFormat).Distinct().ToList();
    }

    public List<VideoStreamFormats> GetAltVideoStreamFormats(Guid devTypeId)
    {
        return Streams(devTypeId).Where(s => (s.Capabilities.SupportedStreamTypes & RegStreamTypes.AlternativeVideo) != 0)
            .Select(s => s.StreamFormat).Distinct().ToList();
    }

    public NetworkConnectionTypes? TryFindNetworkConnectionType(Guid devTypeId, VideoStreamFormats streamFormat)
    {
        var stream = Streams(devTypeId).FirstOrDefault(s => s.StreamFormat == streamFormat);
        return stream == null ? (NetworkConnectionTypes?)null : stream.ConnectionType;
    }

    /// <summary>The connection type's description (its Description attribute), or empty.</summary>
    public string GetMainConnectionTypeDescription(Guid devTypeId, VideoStreamFormats streamFormat)
    {
        var type = TryFindNetworkConnectionType(devTypeId, streamFormat);
        if (!type.HasValue)
            return string.Empty;
        var field = typeof(NetworkConnectionTypes).GetField(type.Value.ToString());
        var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
        return attribute == null ? type.Value.ToString() : attribute.Description;
    }

    /// <summary>For the main and the alternative stream: the device parameters that each format of the device lets be set.</summary>
    public Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> GetDeviceParametersMap(Guid devTypeId)
    {
        var map = new Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>>
        {
            { StreamTypes.MainStream, new Dictionary<VideoStreamFormats, DeviceParameters>() },
            { StreamTypes.AlternativeStream, new Dictionary<VideoStreamFormats, DeviceParameters>() }
        };
        foreach (var stream in Streams(devTypeId))
        {
            var parameters = (stream.Capabilities.SupportedDeviceParameters ?? new DeviceParameters[0])
                .Aggregate(DeviceParameters.Null, (all, p) => all | p);
            if ((stream.Capabilities.SupportedStreamTypes & RegStreamTypes.MainVideo) != 0)
                map[StreamTypes.MainStream][stream.StreamFormat] = parameters;
            if ((stream.Capabilities.SupportedStreamTypes & RegStreamTypes.AlternativeVideo) != 0)
                map[StreamTypes.AlternativeStream][stream.StreamFormat] = parameters;
        }
        return map;
    }

    /// <summary>The device's external ports: the channel's own value where it set one, else the port's default.</summary>
    public Dictionary<int, ExternalNetworkPortInfo> GetExternalNetworkPorts(Guid devTypeId, Configurator.IChannelConnectionSettings channelConnectionSettings)
    {
        var result = new Dictionary<int, ExternalNetworkPortInfo>();
        var info = Find(devTypeId);
        if (info == null || info.ExternalNetworkPortDescriptors == null)
            return result;
        var current = channelConnectionSettings == null ? null : channelConnectionSettings.ExternalNetworkPorts;
        foreach (var descriptor in info.ExternalNetworkPortDescriptors)
        {
            ExternalNetworkPortInfo port;
            result[descriptor.PortKey] = current != null && current.TryGetValue(descriptor.PortKey, out port)
                ? port
                : new ExternalNetworkPortInfo(descriptor.DefaultValue, false);
        }
        return result;
    }
}
