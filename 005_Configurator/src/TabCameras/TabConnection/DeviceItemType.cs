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
		Doorphone,
		/// <summary>The brand and model selector's name of None (no type found for the channel).</summary>
		Unknown = None
	}
}
