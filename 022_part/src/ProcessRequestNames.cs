/// <summary>
/// Holds one string constant whose value equals its own field name.
/// </summary>
internal sealed class ProcessRequestNames
{
    public const string ProcessRequest = "ProcessRequest";
}
