internal static class ResourceNames
{
	/// <summary>
	/// Resource path names for the channels and status endpoints.
	/// </summary>
	public const string Channels = "channels";
	public const string Status = "status";
}
