/*
 * Derives stream-format lists, per-stream-type device parameters and the alternative-stream flag
 * for a device type from the registry. The type must first be found through DevTypeLookup, and if
 * it is not, each public method returns an empty collection or false. Otherwise the type's stream
 * table in RtfrReferences, keyed by VideoStreamFormats, is read and filtered by bits of each
 * stream's capabilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Registration;

internal class StreamFormatProvider {
    private readonly DeviceRegistry _registry;
    private readonly DevTypeLookup _devTypeLookup;
    public StreamFormatProvider(DeviceRegistry registry, DevTypeLookup devTypeLookup) {
        _registry = registry;
        _devTypeLookup = devTypeLookup;
    }
    public List<VideoStreamFormats> GetMainVideoStreamFormats(Guid devTypeId) {
        if (null == _devTypeLookup.FindDevTypeInfo(devTypeId)) {
            return new List<VideoStreamFormats>();
        }
        List<VideoStreamFormats> formats = new List<VideoStreamFormats>();
        // Bit 1 of SupportedStreamTypes marks a main-stream format; for example, a value of 3 puts
        // the format both in this list and in the alternative one. Order follows the table's
        // enumeration.
        foreach (var s in GetRtfrReferences(devTypeId)) {
            if (((int)s.Value.Capabilities.SupportedStreamTypes & 1) != 0) {
                formats.Add(s.Key);
            }
        }
        return formats;
    }
    public List<VideoStreamFormats> GetAltVideoStreamFormats(Guid devTypeId) {
        if (null == _devTypeLookup.FindDevTypeInfo(devTypeId)) {
            return new List<VideoStreamFormats>();
        }
        List<VideoStreamFormats> formats = new List<VideoStreamFormats>();
        foreach (var s in GetRtfrReferences(devTypeId)) {
            // This is the same scan as the main list but it tests bit 2, so a value of 1 leaves
            // the format out here.
            if (((int)s.Value.Capabilities.SupportedStreamTypes & 2) != 0) {
                formats.Add(s.Key);
            }
        }
        return formats;
    }
    public Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> GetDeviceParametersMap(Guid devTypeId) {
        Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> map = new Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>>();
        List<MediaStream_RegInfo> streams = GetMediaStreams(devTypeId);
        if (streams == null) {
            return new Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>>();
        }
        foreach (MediaStream_RegInfo stream in streams) {
            DeviceParameters[] parameters = stream.Capabilities.SupportedDeviceParameters;
            if (parameters != null && parameters.Length != 0) {
                Dictionary<VideoStreamFormats, DeviceParameters> formats;
                // Slot 0 of SupportedDeviceParameters feeds stream type 0 and slot 1 feeds stream
                // type 1; zero entries and any slots past index 1 are ignored. For example,
                // parameters {P, 0} for format F add only map[0][F] = P.
                if (parameters[0] != 0) {
                    // Inner dictionaries are created only when first needed, so a stream type
                    // appears in the map only if some stream gave it a non-zero value.
                    if (map.ContainsKey((StreamTypes)0)) {
                        formats = map[(StreamTypes)0];
                    } else {
                        formats = new Dictionary<VideoStreamFormats, DeviceParameters>();
                        map.Add((StreamTypes)0, formats);
                    }
                    // Dictionary.Add throws on a repeated key, so each stream format must occur at
                    // most once among the type's streams.
                    formats.Add(stream.StreamFormat, parameters[0]);
                }
                if (parameters.Length > 1 && parameters[1] != 0) {
                    if (map.ContainsKey((StreamTypes)1)) {
                        formats = map[(StreamTypes)1];
                    } else {
                        formats = new Dictionary<VideoStreamFormats, DeviceParameters>();
                        map.Add((StreamTypes)1, formats);
                    }
                    formats.Add(stream.StreamFormat, parameters[1]);
                }
            }
        }
        return map;
    }
    public bool IsAlternativeStreamSupported(Guid devTypeId) {
        DevType_RegInfo devType = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devType == null) {
            return false;
        }
        // Tests bit 4 of the type-level capability value directly rather than through a named
        // flag.
        return ((long)devType.Capabilities & 4L) != 0;
    }
    private Dictionary<VideoStreamFormats, MediaStream_RegInfo> GetRtfrReferences(Guid devTypeId) {
        if (null == _devTypeLookup.FindDevTypeInfo(devTypeId)) {
            return new Dictionary<VideoStreamFormats, MediaStream_RegInfo>();
        }
        return _registry.RtfrReferences[devTypeId];
    }
    private List<MediaStream_RegInfo> GetMediaStreams(Guid devTypeId) {
        if (null == _devTypeLookup.FindDevTypeInfo(devTypeId)) {
            return new List<MediaStream_RegInfo>();
        }
        return _registry.RtfrReferences[devTypeId].Values.ToList();
    }
}
