using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;

namespace Gardalor.ConfigProviding.Requests.Server.ArchiveInfo
{
    /// <summary>Makes the request that asks a server of the system for the state of its archive.</summary>
    public interface IArchiveInfoRequestCreator
    {
        ServerRequest CreateRequest(SecServer server);
    }

    /// <summary>The request of a server program: it asks with the super user of the server's own configuration.</summary>
    public class ServerAppArchiveInfoRequestCreator : IArchiveInfoRequestCreator
    {
        private readonly ISingleServerConfigReader _singleServerConfigReader;

        public ServerAppArchiveInfoRequestCreator(ISingleServerConfigReader singleServerConfigReader)
        {
            _singleServerConfigReader = singleServerConfigReader;
        }

        public ServerRequest CreateRequest(SecServer server)
        {
            var config = _singleServerConfigReader.TryGetSingleServerConfig();
            var authInfo = config == null ? null : AuthInfo.CreateFromStrings(config.Config.SuperUser, config.Config.SuperPass);
            return new ArchiveServerInfoRequest(ServicesProvider.GetServerConfigUpdateServiceUrl(server.Ip, server.Port), authInfo, ArchiveChannelType.Default);
        }
    }

    /// <summary>Keeps track of the archives of the system's other servers (their earliest and latest recording).</summary>
    public interface IArchiveInfoService : IService, IDisposable
    {
        /// <summary>Starts asking the servers of the configuration (all but serverId) every minute.</summary>
        void Start(Guid serverId, Func<CommonConfig> getConfig, IArchiveInfoRequestCreator requestCreator);
    }

    /// <summary>
    /// Every minute asks each other server of the configuration for its archive state and logs what changed;
    /// with no configuration it asks nobody.
    /// </summary>
    public class ArchiveInfoService : IArchiveInfoService
    {
        private const int PeriodMs = 60000;

        private readonly Dictionary<Guid, string> _states = new Dictionary<Guid, string>();
        private readonly Dictionary<Guid, ArchiveServerInfo> _infos = new Dictionary<Guid, ArchiveServerInfo>();
        private readonly IMcLogger _logger = Logger.CreateLogger("ArchiveInfo");
        private Timer _timer;
        private Guid _serverId;
        private Func<CommonConfig> _getConfig;
        private IArchiveInfoRequestCreator _requestCreator;

        public void Start(Guid serverId, Func<CommonConfig> getConfig, IArchiveInfoRequestCreator requestCreator)
        {
            _serverId = serverId;
            _getConfig = getConfig;
            _requestCreator = requestCreator;
            _timer = new Timer(_ => Poll(), null, 0, PeriodMs);
        }

        private void Poll()
        {
            var config = _getConfig();
            if (config == null)
                return;
            foreach (var server in config.Servers)
            {
                if (server.Id == _serverId)
                    continue;
                string state;
                try
                {
                    using (var client = new ServerRequestClient(_requestCreator.CreateRequest(server)))
                    {
                        var info = client.Exec() as ArchiveServerInfo;
                        lock (_states)
                            _infos[server.Id] = info;
                        state = info == null ? "no archive" : string.Format("archive {0:o} .. {1:o}", info.MinArchiveTime, info.MaxArchiveTime);
                    }
                }
                catch (Exception e)
                {
                    state = "unreachable: " + e.Message;
                }
                lock (_states)
                {
                    string old;
                    if (_states.TryGetValue(server.Id, out old) && old == state)
                        continue;
                    _states[server.Id] = state;
                }
                _logger.LogInfo("Server " + server.Name + " (" + server.Id + "): " + state);
            }
        }

        /// <summary>The archive state that each server answered last (null: it has no archive).</summary>
        public Dictionary<Guid, ArchiveServerInfo> GetArchiveServerInfos()
        {
            lock (_states)
                return new Dictionary<Guid, ArchiveServerInfo>(_infos);
        }

        public void Dispose()
        {
            if (_timer != null)
                _timer.Dispose();
            _timer = null;
        }
    }
}
