/*
 * Maps a device-type id to its entry in the registry's DevTypes, returning null for an id the
 * registry does not hold.
 */
using System;
using Gardalor.IpDevices.Registration;

internal class DevTypeLookup {
    private readonly DeviceRegistry _registry;
    public DevTypeLookup(DeviceRegistry registry) {
        _registry = registry;
    }
    public DevType_RegInfo FindDevTypeInfo(Guid devTypeId) {
        if (_registry.DevTypes.ContainsKey(devTypeId)) {
            return _registry.DevTypes[devTypeId];
        }
        return null;
    }
}
