/// <summary>
/// Holds string constants naming client kinds; Web is the only one.
/// </summary>
internal static class ClientKinds
{
    public const string Web = "Web";
}
