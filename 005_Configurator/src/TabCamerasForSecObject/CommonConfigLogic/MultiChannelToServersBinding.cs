/*
 * Stands in for one channel's server binding when a group of channels is edited. The base is built
 * with Guid.Empty as its channel id. The three server-id properties only read and write the base's
 * fields, without touching any channel. The counting methods share one helper that asks the server
 * provider, channel by channel, whether the chosen kind of server exists.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabServers;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
	internal class MultiChannelToServersBinding : ChannelToServersBinding
	{
		private readonly List<SecChannel> _secChannels;
		private readonly IChannelServerProvider _channelServerProvider;

		public MultiChannelToServersBinding(CommonConfig commonConfig, List<SecChannel> secChannels, IChannelServerProvider channelServerProvider) : base(commonConfig, Guid.Empty)
		{
			_secChannels = secChannels;
			_channelServerProvider = channelServerProvider;
		}

		/// <summary>
		/// Plain storage: the value is kept in the base field, and nothing here writes it to the
		/// channels.
		/// </summary>
		public override Guid? GeneralServerId
		{
			get => _generalServerId;
			set => _generalServerId = value;
		}

		public override Guid? ReservingServerId
		{
			get => _reservingServerId;
			set => _reservingServerId = value;
		}

		public override Guid? ReplicationServerId
		{
			get => _replicationServerId;
			set => _replicationServerId = value;
		}

		public override int GetCountOfChannelsWithEnabledServer()
		{
			return GetCountOfChannelsWithServer(BindingToServerType.ToRegular);
		}

		public override int GetCountOfChannelsWithEnabledReservedServer()
		{
			return GetCountOfChannelsWithServer(BindingToServerType.ToReservedServer);
		}

		public override int GetCountOfChannelsWithEnabledReplicationServer()
		{
			return GetCountOfChannelsWithServer(BindingToServerType.ToReplicationServer);
		}

		/// <summary>
		/// Returns 0 when servers cannot be configured at all. Otherwise it counts the channels for
		/// which the provider sets isExists to true. For example, four channels of which three have
		/// a regular server give 3. The server the provider returns is ignored, because only the
		/// flag is read. Any enum value not handled here gives 0.
		/// </summary>
		private int GetCountOfChannelsWithServer(BindingToServerType bindingToServerType)
		{
			if (_channelServerProvider.CanConfigureServers() == false)
			{
				return 0;
			}

			int result = 0;
			bool isExists;
			switch (bindingToServerType)
			{
				case BindingToServerType.ToRegular:
					foreach (SecChannel secChannel in _secChannels)
					{
						_channelServerProvider.GetServerByChannelId(secChannel.Id, out isExists);
						if (isExists)
						{
							result++;
						}
					}

					return result;

				case BindingToServerType.ToReservedServer:
					foreach (SecChannel secChannel in _secChannels)
					{
						_channelServerProvider.GetReservingServer(secChannel.Id, out isExists);
						if (isExists)
						{
							result++;
						}
					}

					return result;

				case BindingToServerType.ToReplicationServer:
					foreach (SecChannel secChannel in _secChannels)
					{
						_channelServerProvider.GetReplicationServer(secChannel.Id, out isExists);
						if (isExists)
						{
							result++;
						}
					}

					return result;

				default:
					return 0;
			}
		}
	}
}
