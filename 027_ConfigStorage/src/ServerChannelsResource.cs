/*
 * Lists the channels of one server as descriptions: the route must name a server that HasServer
 * finds and no channel, and each entry from GetServerChannels is mapped by id through
 * ChannelRestMapper.
 */
using System;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;

class ServerChannelsResource: RestResource
{
	private readonly Guid _serverId;

	private readonly Guid _secChannelId;

	private readonly ChannelRestMapper _converter;
	
	public ServerChannelsResource(Guid serverId, Guid secChannelId, ChannelRestMapper converter)
	{
		_serverId = serverId;
		_secChannelId = secChannelId;
		_converter = converter;
	}

	public override object Get(CommonConfig config)
	{
		if (_serverId == Guid.Empty)
		{
			throw new RestNotFoundException();
		}
		if (!config.HasServer(_serverId))
		{
			throw new RestNotFoundException();
		}
		// A single channel below a server is not served; only the list is.
		if (_secChannelId != Guid.Empty)
		{
			throw new RestNotFoundException();
		}
		return config.GetServerChannels(_serverId).Select(secChannel => _converter.ToRestChannelDescription(config, secChannel.Id)).ToList();
	}

}
