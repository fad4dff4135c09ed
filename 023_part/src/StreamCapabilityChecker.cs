/*
 * Answers capability questions about a device type identified by a Guid. Each method first asks
 * DevTypeLookup.FindDevTypeInfo for the type, and when that returns null it gives a neutral
 * answer: false, an empty array or a default value. The stream-level checks then read the
 * per-format registrations in DeviceRegistry.RtfrReferences and test ChannelStreamTypes bits in
 * their SupportedStreamTypes. The device-level checks test DevType_Capabilities bits on the
 * lookup's result instead. The stream-level checks index RtfrReferences by the Guid, so they rely
 * on the registry holding an entry for every type the lookup finds.
 */
using System;
using Gardalor.Config;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;

internal class StreamCapabilityChecker
{
    private readonly DeviceRegistry _deviceRegistry;
    private readonly DevTypeLookup _devTypeLookup;

    public StreamCapabilityChecker(DeviceRegistry deviceRegistry, DevTypeLookup config)
    {
        _deviceRegistry = deviceRegistry;
        _devTypeLookup = config;
    }

    /// <summary>
    /// Returns true as soon as any registered format of the type has the MotionDetection bit; a
    /// type with no registered formats gives false.
    /// </summary>
    public bool HasAnyStreamWithFlag32(Guid  devTypeId)
    {
        if (_devTypeLookup.FindDevTypeInfo(devTypeId) == null)
        {
            return false;
        }
        foreach (var mediaStreamRegInfo in _deviceRegistry.RtfrReferences[devTypeId].Values)
        {
            if ((mediaStreamRegInfo.Capabilities.SupportedStreamTypes & Gardalor.IpDevices.ChannelStreamTypes.MotionDetection) != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the looping checks, this looks at a single format and tests the MainSound bit, so the
    /// result depends on which stream format is passed.
    /// </summary>
    public bool MainSoundIsSupported(Guid  devTypeId,VideoStreamFormats streamFormat)
    {
        if (_devTypeLookup.FindDevTypeInfo(devTypeId) == null)
        {
            return false;
        }
        return (_deviceRegistry.RtfrReferences[devTypeId][streamFormat].Capabilities.SupportedStreamTypes & Gardalor.IpDevices.ChannelStreamTypes.MainSound) != 0;
    }

    /// <summary>
    /// Uses the same single-format lookup as MainSoundIsSupported, but tests the AlternativeSound
    /// bit instead.
    /// </summary>
    public bool AltSoundIsSupported(Guid  devTypeId,VideoStreamFormats streamFormat)
    {
        if (_devTypeLookup.FindDevTypeInfo(devTypeId) == null)
        {
            return false;
        }
        return (_deviceRegistry.RtfrReferences[devTypeId][streamFormat].Capabilities.SupportedStreamTypes & Gardalor.IpDevices.ChannelStreamTypes.AlternativeSound) != 0;
    }

    /// <summary>
    /// Runs the same scan as HasAnyStreamWithFlag32, but for the IO bit.
    /// </summary>
    public bool HasAnyStreamWithFlag64(Guid  devTypeId)
    {
        if (_devTypeLookup.FindDevTypeInfo(devTypeId) == null)
        {
            return false;
        }
        foreach (var mediaStreamRegInfo in _deviceRegistry.RtfrReferences[devTypeId].Values)
        {
            if ((mediaStreamRegInfo.Capabilities.SupportedStreamTypes & Gardalor.IpDevices.ChannelStreamTypes.IO) != 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasCapabilityBit4096(Guid  devTypeId)
    {
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devTypeRegInfo == null)
        {
            return false;
        }
        return (devTypeRegInfo.Capabilities & DevType_Capabilities.SupportsPanoramicCameras) != 0;
    }

    /// <summary>
    /// Looks up modes by the registration's DeviceTypeGuid rather than the Guid passed in. An
    /// unknown type gives an empty array. A known type with no PanoramicModes entry gives null,
    /// because TryGetValue sets result to its default on a miss, so callers must handle both cases.
    /// </summary>
    public PanoramicMode[] GetPanoramicModes(Guid  devTypeId)
    {
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devTypeRegInfo == null)
        {
            return new PanoramicMode[0];
        }
        PanoramicMode[] result;
        _deviceRegistry.PanoramicModes.TryGetValue(devTypeRegInfo.DeviceTypeGuid, out result);
        return result;
    }

    /// <summary>
    /// The mask combines MainSound and AlternativeSound, so one format with either bit is enough.
    /// For example, a type whose only format carries AlternativeSound returns true.
    /// </summary>
    public bool HasAnyStreamWithFlags12(Guid devTypeId)
    {
        if (_devTypeLookup.FindDevTypeInfo(devTypeId) == null)
        {
            return false;
        }
        foreach (var mediaStreamRegInfo in _deviceRegistry.RtfrReferences[devTypeId].Values)
        {
            if ((mediaStreamRegInfo.Capabilities.SupportedStreamTypes & (Gardalor.IpDevices.ChannelStreamTypes.MainSound | Gardalor.IpDevices.ChannelStreamTypes.AlternativeSound)) != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scans every format without stopping early, then also requires the type to declare a
    /// SupportedOutputSoundCodec. An OutputSound stream on a type whose codec is null still gives
    /// false.
    /// </summary>
    public bool HasOutputSoundStream(Guid  devTypeId)
    {
        bool hasOutputSound = false;
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devTypeRegInfo == null)
        {
            return false;
        }
        foreach (var mediaStreamRegInfo in _deviceRegistry.RtfrReferences[devTypeId].Values)
        {
            if ((mediaStreamRegInfo.Capabilities.SupportedStreamTypes & Gardalor.IpDevices.ChannelStreamTypes.OutputSound) != 0)
            {
                hasOutputSound = true;
            }
        }
        return hasOutputSound && (devTypeRegInfo.SupportedOutputSoundCodec != null);
    }

    public bool HasCapabilityBit32768(Guid  devTypeId)
    {
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devTypeRegInfo == null)
        {
            return false;
        }
        DevType_Capabilities capabilities = devTypeRegInfo.Capabilities;
        return capabilities.HasFlag(DevType_Capabilities.SupportsWasherAdjusting);
    }

    public bool HasCapabilityBit8192(Guid devTypeId)
    {
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devTypeRegInfo == null)
        {
            return false;
        }
        return (devTypeRegInfo.Capabilities & DevType_Capabilities.SupportsPtz) != 0;
    }

    /// <summary>
    /// Folds the null check into the expression, so an unknown type gives false like the other
    /// checks.
    /// </summary>
    public bool HasCapabilityBit16(Guid devTypeId)
    {
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        return devTypeRegInfo != null && devTypeRegInfo.Capabilities.HasFlag(DevType_Capabilities.SupportsArchive);
    }

    /// <summary>
    /// An unknown type gives an empty array rather than null; a known type returns its
    /// ArchivePlaybackSpeeds value.
    /// </summary>
    public double[] GetArchivePlaybackSpeeds(Guid devTypeId)
    {
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        return devTypeRegInfo == null ? new double[0] : devTypeRegInfo.ArchivePlaybackSpeeds;
    }

    /// <summary>
    /// Negates the NotSupportsStorageConcurrentAccess bit. A known type without that bit returns
    /// true, a type with it returns false, and an unknown type also returns false.
    /// </summary>
    public bool LacksCapabilityBit524288(Guid devTypeId)
    {
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devTypeRegInfo == null)
        {
            return false;
        }
        return !devTypeRegInfo.Capabilities.HasFlag(DevType_Capabilities.NotSupportsStorageConcurrentAccess);
    }

    /// <summary>
    /// A type the lookup does not find gives the default storage type.
    /// </summary>
    public DeviceStorageType GetStorageType(Guid  devTypeId)
    {
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        return devTypeRegInfo == null ? default(DeviceStorageType) : devTypeRegInfo.StorageType;
    }

    public bool HasCapabilityBit131072(Guid  devTypeId)
    {
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devTypeRegInfo == null)
        {
            return false;
        }
        return devTypeRegInfo.Capabilities.HasFlag(DevType_Capabilities.SupportsSDVideoCorrection);
    }

    public bool HasCapabilityBit262144(Guid  devTypeId)
    {
        var devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devTypeRegInfo == null)
        {
            return false;
        }
        return devTypeRegInfo.Capabilities.HasFlag(DevType_Capabilities.SupportsSDVideoStabilization);
    }
}
