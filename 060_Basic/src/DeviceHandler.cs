/// <summary>
/// Callback invoked with a device's info, the type of IDeviceWatcher.OnDeviceFound.
/// </summary>
public delegate void DeviceHandler(IDeviceInfo device);
