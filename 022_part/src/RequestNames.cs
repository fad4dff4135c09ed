/// <summary>
/// Holds the one request name as a string constant.
/// </summary>
internal sealed class RequestNames
{
    public const string ProcessRequest = "ProcessRequest";

    public RequestNames()
    {
    }
}
