using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Configurator.Common
{
    /// <summary>A server of the config as the camera editors see it: its name, role and licensed channel counts.</summary>
    public interface ISecServerProvider
    {
        Guid Id { get; }

        string Name { get; }

        bool IsReplication { get; }

        int GetMaxChannelsCount();

        int GetMaxRegistratorChannelsCount();
    }

    /// <summary>The servers that the channels of the config are bound to, and whether the user may change the bindings.</summary>
    public interface IChannelServerProvider
    {
        /// <summary>Whether the current user may configure servers (change a channel's servers).</summary>
        bool CanConfigureServers();

        IEnumerable<ISecServerProvider> GetServers();

        /// <summary>The server that runs the channel (null when it is bound to none of the config); found: the server is one of the config's.</summary>
        ISecServerProvider GetServerByChannelId(Guid channelId, out bool found);

        /// <summary>The channel's reserving server (null: none).</summary>
        ISecServerProvider GetReservingServer(Guid channelId, out bool found);

        /// <summary>The channel's replication server (null: none).</summary>
        ISecServerProvider GetReplicationServer(Guid channelId, out bool found);

        /// <summary>http://ip:port/ of the server (null when the config has no such server).</summary>
        string GetServerUrlById(Guid serverId);

        /// <summary>The enabled channels that the server runs (what its licence's camera count counts).</summary>
        int GetServerChannelsCount(Guid serverId);

        /// <summary>Of those, the channels that only take a registrator's streams.</summary>
        int GetRegistratorChannelsCount(Guid serverId);
    }

    /// <summary>The servers of a config for its current user (channel bindings of the config, rights of the user's group).</summary>
    public class ChannelServerProvider : IChannelServerProvider
    {
        private readonly CommonConfig _config;
        private readonly User _user;

        public ChannelServerProvider(CommonConfig config, User user)
        {
            _config = config;
            _user = user;
        }

        public bool CanConfigureServers()
        {
            return _user != null && _user.Group != null && _user.Group.CanConfigureServers;
        }

        public IEnumerable<ISecServerProvider> GetServers()
        {
            return _config.Servers.Select(s => (ISecServerProvider)new SecServerProvider(s)).ToList();
        }

        public ISecServerProvider GetServerByChannelId(Guid channelId, out bool found)
        {
            ChannelBindings bindings;
            var serverId = _config.ChannelsBindings.TryGetValue(channelId, out bindings) ? bindings.ServerId : Guid.Empty;
            return Find(serverId, out found);
        }

        public ISecServerProvider GetReservingServer(Guid channelId, out bool found)
        {
            ChannelBindings bindings;
            var serverId = _config.ChannelsBindings.TryGetValue(channelId, out bindings) ? bindings.ReservedServerId : Guid.Empty;
            return Find(serverId, out found);
        }

        public ISecServerProvider GetReplicationServer(Guid channelId, out bool found)
        {
            ChannelBindings bindings;
            var serverId = _config.ChannelsBindings.TryGetValue(channelId, out bindings) ? bindings.ReplicationServerId : Guid.Empty;
            return Find(serverId, out found);
        }

        public string GetServerUrlById(Guid serverId)
        {
            var server = _config.GetServer(serverId);
            return server == null ? null : server.GetServerUrl();
        }

        public int GetServerChannelsCount(Guid serverId)
        {
            return _config.GetMyChannels(serverId).Count(c => !c.IsDisabled);
        }

        public int GetRegistratorChannelsCount(Guid serverId)
        {
            return _config.GetMyChannels(serverId).Count(c => !c.IsDisabled && c.IsOnlyRegistratorChannel);
        }

        private ISecServerProvider Find(Guid serverId, out bool found)
        {
            var server = serverId == Guid.Empty ? null : _config.GetServer(serverId);
            found = server != null;
            return server == null ? null : new SecServerProvider(server);
        }
    }
}
