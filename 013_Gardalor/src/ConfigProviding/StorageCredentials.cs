namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// The login that the config provider is reached with (the configurator's apply): the address of the server that
    /// carries the config storage's requests and the login's AuthInfo.
    /// </summary>
    public interface StorageCredentials
    {
        /// <summary>The server's address (http://ip:port/) that the config provider sends its requests to.</summary>
        string GetPipeFullName();

        AuthInfo GetAuthenticationToken();
    }
}
