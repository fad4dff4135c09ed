namespace Configurator.TabCameras.TabConnection
{
	/// <summary>
	/// None means no device type is chosen.
	/// </summary>
	public enum DeviceItemType
	{
		None,
		Camera,
		VideoServer,
		Recorder,
		Doorphone
	}
}
