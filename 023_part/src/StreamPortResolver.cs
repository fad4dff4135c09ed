/*
 * Resolves a device type's external network ports and stream connection types from DeviceRegistry,
 * using DevTypeLookup as the gate for most calls. GetExternalNetworkPorts merges the type's
 * declared port descriptors with a channel's saved ports. The connection-type methods read the
 * per-format registration in RtfrReferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.IpDevices.NetworkPorts;
using Gardalor.Config;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;

class StreamPortResolver
{
    private readonly DeviceRegistry _deviceRegistry;
    private readonly DevTypeLookup _devTypeLookup;

    public StreamPortResolver(DeviceRegistry deviceRegistry, DevTypeLookup config)
    {
        _deviceRegistry = deviceRegistry;
        _devTypeLookup = config;
    }

    public List<ExternalNetworkPortDescriptor> GetExternalNetworkPortDescriptors(Guid  devTypeId)
    {
        if (_devTypeLookup.FindDevTypeInfo(devTypeId) == null)
        {
            return new List<ExternalNetworkPortDescriptor>();
        }
        // Indexes DevTypeReferences directly, relying on every type the lookup finds having an
        // entry there.
        return _deviceRegistry.DevTypeReferences[devTypeId].ExternalNetworkPortDescriptors;
    }

    public Dictionary<int, ExternalNetworkPortInfo> GetExternalNetworkPorts(Guid devTypeId,ChannelDescriptor chDef)
    {
        if (SupportsExternalNetworkPorts(devTypeId))
        {
            // Each descriptor seeds its PortKey with its DefaultValue and false; a duplicate
            // PortKey makes ToDictionary throw.
            var result = GetExternalNetworkPortDescriptors(devTypeId)
                .ToDictionary<ExternalNetworkPortDescriptor, int, ExternalNetworkPortInfo>(descriptor => descriptor.PortKey, 
                descriptor => new ExternalNetworkPortInfo(descriptor.DefaultValue, false));
           
            // Channel entries then override the defaults, and keys absent from the descriptors are
            // kept. For example, descriptors {1, 2} and channel ports {2: X, 5: Y} give {1:
            // default, 2: X, 5: Y}.
            if (chDef.ExternalNetworkPorts != null)
            {
                foreach (var port in chDef.ExternalNetworkPorts)
                {
                    if (result.ContainsKey(port.Key))
                    {
                        result[port.Key] = port.Value;
                    }
                    else
                    {
                        result.Add(port.Key, port.Value);
                    }
                }
            }
            return result;
        }
        // Types without ExternalNetworkPortsRequired, or types unknown to the lookup, get an empty
        // dictionary even if the channel holds ports.
        return new Dictionary<int, ExternalNetworkPortInfo>();
    }

    private bool SupportsExternalNetworkPorts(Guid  devTypeId)
    {
        DevType_RegInfo devTypeRegInfo = _devTypeLookup.FindDevTypeInfo(devTypeId);
        if (devTypeRegInfo == null)
        {
            return false;
        }
        return devTypeRegInfo.Capabilities.HasFlag(DevType_Capabilities.ExternalNetworkPortsRequired);
    }

    /// <summary>
    /// Skips the lookup and checks both registry levels instead, returning null when the type or
    /// the format is not registered.
    /// </summary>
    public NetworkConnectionTypes? TryFindNetworkConnectionType(Guid  devTypeId, VideoStreamFormats streamFormat)
    {
        return _deviceRegistry.RtfrReferences.ContainsKey(devTypeId) && _deviceRegistry.RtfrReferences[devTypeId].ContainsKey(streamFormat)
            ? _deviceRegistry.RtfrReferences[devTypeId][streamFormat].ConnectionType
            : (NetworkConnectionTypes?)null;
    }

    /// <summary>
    /// Returns an empty string for a type the lookup does not find; otherwise it passes the
    /// registered connection type for that format to EnumDescriptionHelper.GetDescription.
    /// </summary>
    public string GetMainConnectionTypeDescription(Guid devTypeId, VideoStreamFormats streamFormat)
    {
        if (_devTypeLookup.FindDevTypeInfo(devTypeId) == null)
        {
            return string.Empty;
        }
        return EnumDescriptionHelper.GetDescription(_deviceRegistry.RtfrReferences[devTypeId][streamFormat].ConnectionType);
    }
}
