/// <summary>
/// Start and stop contract for discovery, which reports each found device through the DeviceFound
/// callback.
/// </summary>
public delegate void DeviceHandler(IDeviceInfo device);

public interface IDeviceDiscoverer
{
    void Start();
    void Stop();
    DeviceHandler DeviceFound { get; set; }
}
