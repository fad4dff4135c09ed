/// <summary>
/// Content-type strings for JSON and XML payloads.
/// </summary>
internal static class MimeTypes
{
	public const string JsonContentType = "application/json";
	public const string XmlContentType = "application/xml";
}
