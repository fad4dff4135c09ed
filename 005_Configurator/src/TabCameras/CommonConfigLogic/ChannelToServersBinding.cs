/*
 * Binds a channel to up to three kinds of server (general, reserving and replication) inside the
 * shared CommonConfig. Subclasses own the server-id properties and decide when the Bind and Detach
 * methods run, and the methods here read the protected id fields and keep
 * CommonConfig.ChannelsBindings in step. Each bind first drops the channel's existing binding of
 * that kind, or creates an empty ChannelBindings entry if the channel has none, and only then
 * binds to the new server. An empty channel-id argument means the channel given to the
 * constructor.
 */
namespace Configurator.TabCameras.CommonConfigLogic
{
    using System;

    using Gardalor.Config;

    internal abstract class ChannelToServersBinding : IChannelToServersBinding
    {
        private readonly CommonConfig _commonConfig;
        private readonly Guid _channelId;

        /// <summary>
        /// Set by subclasses; while an id is null, the matching Bind and Detach methods return
        /// without touching the config.
        /// </summary>
        protected Guid? _generalServerId;
        protected Guid? _reservingServerId;
        protected Guid? _replicationServerId;

        public abstract Guid? GeneralServerId { get; set; }

        public abstract Guid? ReservingServerId { get; set; }

        public abstract Guid? ReplicationServerId { get; set; }

        protected ChannelToServersBinding(CommonConfig commonConfig, Guid channelId)
        {
            this._commonConfig = commonConfig;
            this._channelId = channelId;
        }

        public void BindChannelToGeneralServer(Guid channelId = default(Guid))
        {
            if (!this._generalServerId.HasValue)
            {
                return;
            }

            // Guid.Empty, which is also the default argument, selects the constructor's channel,
            // so callers can still bind another channel through the same object.
            var channelToBindId = channelId == Guid.Empty ? this._channelId : channelId;
            // If the channel has an entry, it is unbound from its old general server first. If
            // not, an empty entry is added, and because of the ContainsKey check that Add never
            // meets a duplicate key.
            if (this.IsChannelBoundToServers(channelToBindId))
            {
                this._commonConfig.UnbindChannelFromServer(channelToBindId);
            }
            else
            {
                this._commonConfig.ChannelsBindings.Add(channelToBindId, new ChannelBindings());
            }

            // Runs in both branches, after the channel is known to have an entry.
            this._commonConfig.BindChannelToServer(channelToBindId, this._generalServerId.Value);
        }

        /// <summary>
        /// Uses the same steps as the general case, but with CommonConfig's reserved-server unbind
        /// and bind calls.
        /// </summary>
        public void BindChannelToReservingServer(Guid channelId = default(Guid))
        {
            if (!this._reservingServerId.HasValue)
            {
                return;
            }

            var channelToBindId = channelId == Guid.Empty ? this._channelId : channelId;
            if (this.IsChannelBoundToServers(channelToBindId))
            {
                this._commonConfig.UnbindChannelFromReservedServer(channelToBindId);
            }
            else
            {
                this._commonConfig.ChannelsBindings.Add(channelToBindId, new ChannelBindings());
            }

            this._commonConfig.BindChannelToReservedServer(channelToBindId, this._reservingServerId.Value);
        }

        /// <summary>
        /// Uses the same steps as the general case, but with CommonConfig's replication-server
        /// unbind and bind calls.
        /// </summary>
        public void BindChannelToReplicationServer(Guid channelId = default(Guid))
        {
            if (!this._replicationServerId.HasValue)
            {
                return;
            }

            var channelToBindId = channelId == Guid.Empty ? this._channelId : channelId;
            if (this.IsChannelBoundToServers(channelToBindId))
            {
                this._commonConfig.UnbindChannelFromReplicationServer(channelToBindId);
            }
            else
            {
                this._commonConfig.ChannelsBindings.Add(channelToBindId, new ChannelBindings());
            }

            this._commonConfig.BindChannelToReplicationServer(channelToBindId, this._replicationServerId.Value);
        }

        /// <summary>
        /// Runs only while a general server id is set. In that case the channel is unbound from its
        /// general server if it has an entry in ChannelsBindings, and nothing happens otherwise.
        /// Unlike the bind, no empty entry is created.
        /// </summary>
        public void DetachChannelFromGeneralServer(Guid channelId)
        {
            if (!this._generalServerId.HasValue)
            {
                return;
            }
            
            var channelToBindId = channelId == Guid.Empty ? this._channelId : channelId;

            if (this.IsChannelBoundToServers(channelToBindId))
            {
                this._commonConfig.UnbindChannelFromServer(channelToBindId);
            }
        }

        /// <summary>
        /// Works like the general detach, gated on the reserving server id and using the
        /// reserved-server unbind.
        /// </summary>
        public void DetachChannelFromReservingServer(Guid channelId)
        {
            if (!this._reservingServerId.HasValue)
            {
                return;
            }

            var channelToBindId = channelId == Guid.Empty ? this._channelId : channelId;
            if (this.IsChannelBoundToServers(channelToBindId))
            {
                this._commonConfig.UnbindChannelFromReservedServer(channelToBindId);
            }
        }

        /// <summary>
        /// Works like the general detach, gated on the replication server id and using the
        /// replication-server unbind.
        /// </summary>
        public void DetachChannelFromReplicationServer(Guid channelId)
        {
            if (!this._replicationServerId.HasValue)
            {
                return;
            }

            var channelToBindId = channelId == Guid.Empty ? this._channelId : channelId;

            if (this.IsChannelBoundToServers(channelToBindId))
            {
                this._commonConfig.UnbindChannelFromReplicationServer(channelToBindId);
            }
        }

        public abstract int GetCountOfChannelsWithEnabledServer();

        public abstract int GetCountOfChannelsWithEnabledReservedServer();

        public abstract int GetCountOfChannelsWithEnabledReplicationServer();
        
        /// <summary>
        /// A channel counts as bound as soon as it has any entry in ChannelsBindings, whatever
        /// server kinds that entry holds.
        /// </summary>
        private bool IsChannelBoundToServers(Guid channelId)
        {
            return this._commonConfig.ChannelsBindings.ContainsKey(channelId);
        }
    }
}
