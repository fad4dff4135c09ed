/*
 * Exposes the full set of capability and configuration queries for device types as one public
 * class over a DeviceRegistry. The constructor builds a single DevTypeLookup and hands it,
 * together with the registry, to four helpers, so every answer comes from the same registry
 * contents. Each public method takes a device-type id, plus a stream format or channel descriptor
 * where needed, and forwards the call unchanged to one helper, returning its result as is. The
 * class keeps no state of its own beyond those helpers.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.NetworkPorts;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;

public class DeviceCapabilities : DeviceCapabilityBase {
    private readonly StreamPortResolver _streamPortResolver;
    private readonly StreamFormatProvider _streamFormatProvider;
    private readonly CapabilityChecker _capabilityChecker;
    private readonly StreamCapabilityChecker _streamCapabilityChecker;
    public DeviceCapabilities(DeviceRegistry registry) {
        // Created once and shared so that every helper resolves type ids the same way; it must
        // exist before the helpers because each of their constructors receives it.
        DevTypeLookup devTypeLookup = new DevTypeLookup(registry);
        _streamPortResolver = new StreamPortResolver(registry, devTypeLookup);
        _streamFormatProvider = new StreamFormatProvider(registry, devTypeLookup);
        _capabilityChecker = new CapabilityChecker(devTypeLookup);
        _streamCapabilityChecker = new StreamCapabilityChecker(registry, devTypeLookup);
    }
    /// <summary>
    /// This group of type-level checks is answered by CapabilityChecker from the type's capability
    /// flags, and an id not in the registry gives false.
    /// </summary>
    public bool DeviceIsDvr(Guid devTypeId) {
        return _capabilityChecker.IsDvr(devTypeId);
    }
    public bool DeviceIsVideoServer(Guid devTypeId) {
        return _capabilityChecker.IsVideoServer(devTypeId);
    }
    public bool DeviceIsDoorphone(Guid devTypeId) {
        return _capabilityChecker.IsDoorphone(devTypeId);
    }
    public bool IsServerStartChannelFromOne(Guid devTypeId) {
        return _capabilityChecker.IsServerStartChannelFromOne(devTypeId);
    }
    public bool OnlyCamerasAreSupported(Guid devTypeId) {
        return _capabilityChecker.IsCameraOnly(devTypeId);
    }
    /// <summary>
    /// The result comes wholly from StreamCapabilityChecker; this class adds no registry check of
    /// its own.
    /// </summary>
    public bool MotionDetectionIsSupported(Guid devTypeId) {
        return _streamCapabilityChecker.HasAnyStreamWithFlag32(devTypeId);
    }
    /// <summary>
    /// Lists the formats whose stream entries mark the main stream type; an unknown id gives an
    /// empty list, not null.
    /// </summary>
    public List<VideoStreamFormats> GetMainVideoStreamFormats(Guid devTypeId) {
        return _streamFormatProvider.GetMainVideoStreamFormats(devTypeId);
    }
    /// <summary>
    /// Works like the main list but for the alternative stream type, and one format can appear in
    /// both lists.
    /// </summary>
    public List<VideoStreamFormats> GetAltVideoStreamFormats(Guid devTypeId) {
        return _streamFormatProvider.GetAltVideoStreamFormats(devTypeId);
    }
    public List<ExternalNetworkPortDescriptor> GetExternalNetworkPortDescriptors(Guid devTypeId) {
        return _streamPortResolver.GetExternalNetworkPortDescriptors(devTypeId);
    }
    /// <summary>
    /// The outer key is stream type 0 or 1 and the inner key is the stream format; only non-zero
    /// parameter values are present, so a missing key means no value was registered.
    /// </summary>
    public Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> GetDeviceParametersMap(Guid devTypeId) {
        return _streamFormatProvider.GetDeviceParametersMap(devTypeId);
    }
    /// <summary>
    /// Returns string.Empty for an unknown id, otherwise the registered model name as stored.
    /// </summary>
    public string GetDeviceModelName(Guid devTypeId) {
        return _capabilityChecker.GetDeviceModelName(devTypeId);
    }
    public string GetDeviceBrandName(Guid devTypeId) {
        return _capabilityChecker.GetDeviceBrandName(devTypeId);
    }
    /// <summary>
    /// Reads a single bit of the type-level capabilities, independent of whether
    /// GetAltVideoStreamFormats returns any formats.
    /// </summary>
    public bool AlternativeStreamIsSupported(Guid devTypeId) {
        return _streamFormatProvider.IsAlternativeStreamSupported(devTypeId);
    }
    public NetworkConnectionTypes? TryFindNetworkConnectionType(Guid devTypeId, VideoStreamFormats streamFormat) {
        return _streamPortResolver.TryFindNetworkConnectionType(devTypeId, streamFormat);
    }
    public bool MainSoundIsSupported(Guid devTypeId, VideoStreamFormats streamFormat) {
        return _streamCapabilityChecker.MainSoundIsSupported(devTypeId, streamFormat);
    }
    public bool AltSoundIsSupported(Guid devTypeId, VideoStreamFormats streamFormat) {
        return _streamCapabilityChecker.AltSoundIsSupported(devTypeId, streamFormat);
    }
    public string GetMainConnectionTypeDescription(Guid devTypeId, VideoStreamFormats streamFormat) {
        return _streamPortResolver.GetMainConnectionTypeDescription(devTypeId, streamFormat);
    }
    public bool IoIsSupported(Guid devTypeId) {
        return _streamCapabilityChecker.HasAnyStreamWithFlag64(devTypeId);
    }
    public bool PanoramicModesAreSupported(Guid devTypeId) {
        return _streamCapabilityChecker.HasCapabilityBit4096(devTypeId);
    }
    public PanoramicMode[] GetPanoramicModes(Guid devTypeId) {
        return _streamCapabilityChecker.GetPanoramicModes(devTypeId);
    }
    public bool SoundIsSupported(Guid devTypeId) {
        return _streamCapabilityChecker.HasAnyStreamWithFlags12(devTypeId);
    }
    public bool OutputSoundIsSupported(Guid devTypeId) {
        return _streamCapabilityChecker.HasOutputSoundStream(devTypeId);
    }
    public bool WasherIsSupported(Guid devTypeId) {
        return _streamCapabilityChecker.HasCapabilityBit32768(devTypeId);
    }
    public bool PtzIsSupported(Guid devTypeId) {
        return _streamCapabilityChecker.HasCapabilityBit8192(devTypeId);
    }
    public Dictionary<int, ExternalNetworkPortInfo> GetExternalNetworkPorts(Guid devTypeId, ChannelDescriptor chDef) {
        return _streamPortResolver.GetExternalNetworkPorts(devTypeId, chDef);
    }
    public bool ArchiveIsSupported(Guid devTypeId) {
        return _streamCapabilityChecker.HasCapabilityBit16(devTypeId);
    }
    public double[] GetArchivePlaybackSpeeds(Guid devTypeId) {
        return _streamCapabilityChecker.GetArchivePlaybackSpeeds(devTypeId);
    }
    public bool StorageConcurrentAccessIsSupported(Guid devTypeId) {
        return _streamCapabilityChecker.LacksCapabilityBit524288(devTypeId);
    }
    public DeviceStorageType GetDeviceStorageType(Guid devTypeId) {
        return _streamCapabilityChecker.GetStorageType(devTypeId);
    }
    public bool SdVideoCorrectionIsSupported(Guid devTypeId) {
        return _streamCapabilityChecker.HasCapabilityBit131072(devTypeId);
    }
    public bool SdVideoStabilizationIsSupported(Guid devTypeId) {
        return _streamCapabilityChecker.HasCapabilityBit262144(devTypeId);
    }
}
