internal static class ProtocolNames
{
	/// <summary>
	/// Protocol name string for web access.
	/// </summary>
	public const string WebProtocol = "Web";
}
