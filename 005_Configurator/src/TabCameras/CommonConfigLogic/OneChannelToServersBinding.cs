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
    }
}
