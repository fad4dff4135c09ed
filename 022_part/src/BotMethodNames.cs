/// <summary>
/// Holds six string constants, each equal to its own field name, so these operation names can be
/// referenced without repeating literals.
/// </summary>
internal sealed class BotMethodNames
{
    public const string SendMessage = "SendMessage";
    public const string PostFrame = "PostFrame";
    public const string PostServerInfo = "PostServerInfo";
    public const string UpdateConfig = "UpdateConfig";
    public const string PostSystemEvent = "PostSystemEvent";
    public const string DeleteSystem = "DeleteSystem";
}
