/*
 * Declares saving of server settings and single-server config, and generation of a new server id
 * and new settings.
 */
using Gardalor;
using Gardalor.ConfigProviding;
using Gardalor.Config;

public interface IServerConfigWriter : IService
{
    void SaveServerSettings(ServerSettings serverSettings);
    void SaveSingleServerConfig(SingleServerConfig singleServerConfig);
    System.Guid GenerateServerId();
    ServerSettings GenerateNewServerSettings();
}
