/// <summary>
/// Holds six message names as string constants; instances can be created but carry no state.
/// </summary>
internal sealed class MessageNames
{
    public const string SendMessage = "SendMessage";
    public const string PostFrame = "PostFrame";
    public const string PostServerInfo = "PostServerInfo";
    public const string UpdateConfig = "UpdateConfig";
    public const string PostSystemEvent = "PostSystemEvent";
    public const string DeleteSystem = "DeleteSystem";

    public MessageNames()
    {
    }
}
