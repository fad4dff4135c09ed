using Gardalor.Config;

namespace Gardalor.ConfigProviding
{
    /// <summary>The login to a server as the configurator's storage windows take it (the server's address and the user).</summary>
    public interface ServerCredentials : IUserCredentials
    {
    }
}
