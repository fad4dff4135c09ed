/*
 * Provides a single-channel binding in which setting a server id both stores the id and at once
 * rebinds the constructor's channel to that server in CommonConfig.
 */
namespace Configurator.TabCameras.CommonConfigLogic
{
    using System;

    using Gardalor.Config;

    internal class OneChannelToServersBinding : ChannelToServersBinding
    {
        public OneChannelToServersBinding(CommonConfig commonConfig, Guid channelId) : base(commonConfig, channelId)
        {
        }

        public override Guid? GeneralServerId
        {
            get
            {
                return this._generalServerId;
            }
            set
            {
                // The field must be written before the bind call, because the bind reads it; a
                // null value makes the bind return at once, so only the stored id changes.
                this._generalServerId = value;
                this.BindChannelToGeneralServer();
            }
        }

        public override Guid? ReservingServerId
        {
            get
            {
                return this._reservingServerId;
            }
            set
            {
                this._reservingServerId = value;
                this.BindChannelToReservingServer();
            }
        }

        public override Guid? ReplicationServerId
        {
            get
            {
                return this._replicationServerId;
            }
            set
            {
                this._replicationServerId = value;
                this.BindChannelToReplicationServer();
            }
        }

        // The counts of the validators, for this one channel (1 or 0).
        public override int GetCountOfChannelsWithEnabledServer() => this._generalServerId.HasValue ? 1 : 0;

        /// <summary>
        /// Counts come from the stored ids alone, not from CommonConfig, so the channel counts as
        /// soon as an id is set.
        /// </summary>
        public override int GetCountOfChannelsWithEnabledReservedServer() => this._reservingServerId.HasValue ? 1 : 0;

        public override int GetCountOfChannelsWithEnabledReplicationServer() => this._replicationServerId.HasValue ? 1 : 0;
    }
}
