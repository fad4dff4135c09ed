using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI.Authentication;

namespace Gardalor.ConfigProviding.Requests.Server.ArchiveInfo
{
    /// <summary>The request of a client program: it asks each server with the login that the client connected with.</summary>
    public class ClientAppArchiveInfoRequestCreator : IArchiveInfoRequestCreator
    {
        public ServerRequest CreateRequest(SecServer server)
        {
            return new ArchiveServerInfoRequest(ServicesProvider.GetServerConfigUpdateServiceUrl(server.Ip, server.Port),
                CachedQuickLoginUserInfoRepository.GetAuthInfo(), ArchiveChannelType.Default);
        }
    }
}
