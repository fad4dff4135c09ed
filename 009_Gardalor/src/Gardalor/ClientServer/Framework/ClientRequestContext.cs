namespace Gardalor.ClientServer
{
    /// <summary>What the request journal needs of a request being served: its log and how to mark its lines.</summary>
    public interface ClientRequestContext
    {
        IMcLogger LoggerInstance { get; }

        /// <summary>The journal line for <paramref name="info"/>, marked with the request's client.</summary>
        string GetFormattedLogStr(string info);
    }
}
