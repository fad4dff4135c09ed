/*
 * Answers yes/no capability questions and name lookups for a device type by fetching its registry
 * entry through the shared DevTypeLookup. Each method first handles a missing entry and returns
 * false or an empty string, so nothing is read from a null entry.
 */
using System;
using Gardalor.IpDevices.Registration;

internal class CapabilityChecker {
    private readonly DevTypeLookup _devTypeLookup;
    public CapabilityChecker(DevTypeLookup devTypeLookup) {
        _devTypeLookup = devTypeLookup;
    }
    public bool IsDvr(Guid devTypeId) {
        DevType_RegInfo devType = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devType == null) {
            return false;
        }
        // Both flags must be set, so a type with DeviceIsDvr but without SupportsCameras is not
        // reported as a DVR.
        return devType.Capabilities.HasFlag(DevType_Capabilities.DeviceIsDvr) && devType.Capabilities.HasFlag(DevType_Capabilities.SupportsCameras);
    }
    public bool IsVideoServer(Guid devTypeId) {
        DevType_RegInfo devType = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devType == null) {
            return false;
        }
        return devType.Capabilities.HasFlag(DevType_Capabilities.SupportsCamerasAndServers);
    }
    public bool IsDoorphone(Guid devTypeId) {
        DevType_RegInfo devType = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devType == null) {
            return false;
        }
        return devType.Capabilities.HasFlag(DevType_Capabilities.SupportsDoorphone);
    }
    public bool IsServerStartChannelFromOne(Guid devTypeId) {
        DevType_RegInfo devType = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devType == null) {
            return false;
        }
        // Tests bit 128 of the capability value directly, through a cast to long, rather than
        // through HasFlag with a named member.
        return ((long)devType.Capabilities & 128L) != 0;
    }
    public bool IsCameraOnly(Guid devTypeId) {
        DevType_RegInfo devType = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devType == null) {
            return false;
        }
        // Only SupportsCameras is checked, so a type that also carries other flags, such as
        // DeviceIsDvr, still returns true.
        return devType.Capabilities.HasFlag(DevType_Capabilities.SupportsCameras);
    }
    public string GetDeviceModelName(Guid devTypeId) {
        DevType_RegInfo devType = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devType == null) {
            return string.Empty;
        }
        return devType.DevTypeModelName;
    }
    public string GetDeviceBrandName(Guid devTypeId) {
        DevType_RegInfo devType = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devType == null) {
            return string.Empty;
        }
        return devType.DevTypeBrandName;
    }
}
