/// <summary>
/// Watcher started and stopped explicitly, reporting devices through the OnDeviceFound callback.
/// </summary>
public interface IDeviceWatcher
{
	DeviceHandler OnDeviceFound
	{
		get;
		set;
	}

	void Start();

	void Stop();
}
