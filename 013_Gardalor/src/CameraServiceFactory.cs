using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.IpDevices.Registration;

/// <summary>
/// The device types that the program's drivers registered (its DeviceRegistry): one registry for the program, which
/// its plug-in host fills at its start; until then it is empty.
/// </summary>
public static class CameraServiceFactory
{
    private static readonly DeviceRegistry _instance = new DeviceRegistry();

    public static DeviceRegistry GetInstance()
    {
        return _instance;
    }

    public static DeviceRegistry Create()
    {
        return _instance;
    }

    /// <summary>The registered models by brand, and their names.</summary>
    public static DeviceStructure GetDeviceStructure()
    {
        return new DeviceStructure(_instance);
    }

    public static CameraServiceFactorySettings GetFactory()
    {
        return CameraServiceFactorySettings.Default;
    }
}

/// <summary>The registered device models by brand (DevTypeBrandName) and the name of each model.</summary>
public class DeviceStructure
{
    public DeviceStructure(DeviceRegistry registry)
    {
        var types = registry.DevTypes.Values.Where(t => t != null).ToList();
        ModelsByManufacturer = types.GroupBy(t => t.DevTypeBrandName ?? string.Empty)
            .ToDictionary(g => g.Key, g => g.Select(t => t.DeviceTypeGuid).ToList());
        ModelNames = types.ToDictionary(t => t.DeviceTypeGuid, t => t.DevTypeModelName);
    }

    public Dictionary<string, List<Guid>> ModelsByManufacturer { get; private set; }

    public Dictionary<Guid, string> ModelNames { get; private set; }
}

/// <summary>How the camera services' threads are made.</summary>
public class CameraServiceFactorySettings
{
    public static readonly CameraServiceFactorySettings Default = new CameraServiceFactorySettings();

    public CameraServiceFactorySettings GetConfiguration()
    {
        return this;
    }

    /// <summary>The stack size of the threads (0: the default).</summary>
    public int GetThreadStackSize()
    {
        return 0;
    }
}
