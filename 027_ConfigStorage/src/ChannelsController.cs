/*
 * Exposes the channel list of a CommonConfig over REST: an empty channel id addresses the whole
 * collection, and any other id addresses one channel. Get reads through ChannelRestMapper. Post
 * and Put take a JSON array of RestChannel, check each item against the current config and hand it
 * to the mapper's ModifyConfig together with the config passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.Channels;
using Newtonsoft.Json;

class ChannelsController: RestResource
{
	private readonly Guid _channelId;

	private readonly ChannelRestMapper _converter;

	public ChannelsController(Guid channelId, ChannelRestMapper converter)
	{
		_channelId = channelId;
		_converter = converter;
	}

	public override object Get(CommonConfig config)
	{
		// Guid.Empty is the collection route, so the list holds a description, not the full
		// channel, for each SecChannel.
		if (_channelId == Guid.Empty)
		{
			return config.ChannelsConfig.SecChannels.Select(sc => _converter.ToRestChannelDescription(config, sc.Id)).ToList();
		}

		if (config.ChannelsConfig.GetChannel(_channelId) == null)
		{
			throw new RestNotFoundException();
		}
		
		return _converter.ToRestChannel(config, _channelId);
	}
	
	public override RestObjectsCreated Post(CommonConfig config, string item)
	{
		// Creation and bulk edit run only on the collection route; a request naming one channel is
		// answered as not found.
		if (_channelId != Guid.Empty)
		{
			throw new RestNotFoundException();
		}

		var channels = JsonConvert.DeserializeObject<List<RestChannel>>(item);
		if (!channels.Any())
		{
			throw new RestParsingException("no channels to add");
		}

		// Items are checked and applied one after another, so when a later item fails, earlier
		// ones have already gone through ModifyConfig.
		foreach (var channel in channels)
		{
			// A missing id gets a fresh Guid written back into the item, which is how generated
			// ids reach the returned list.
			if (channel.Id == Guid.Empty)
			{
				channel.Id = Guid.NewGuid();
			}

			if (config.ChannelsConfig.HasSecChannel(channel.Id))
			{
				throw new RestParsingException(string.Format("value of {0} is incorrect (dublicate in config)", "Id"));
			}

			if (channel.ServerBindingsSettings == null)
			{
				throw new RestParsingException(string.Format("value of {0} is empty", "ServerBindingsSettings"));
			}
			
			_converter.ModifyConfig(config, channel);
		}

		return new RestObjectsCreated(channels.Select(channel => channel.Id).ToList());
	}

	public override void Put(CommonConfig config, string item)
	{
		if (_channelId != Guid.Empty)
		{
			throw new RestNotFoundException();
		}
		
		var modifiedChannels = JsonConvert.DeserializeObject<List<RestChannel>>(item);
		if (!modifiedChannels.Any())
		{
			throw new RestParsingException("no channels to modify");
		}

		foreach (var channel in modifiedChannels)
		{
			if (config.ChannelsConfig.GetChannel(channel.Id) == null)
			{
				throw new RestParsingException(string.Format("value of {0} ({1}) is incorrect, bacause channel is not found in config", "Id", channel.Id));
			}
			
			_converter.ModifyConfig(config, channel);
		}
	}

	public override void Delete(CommonConfig config)
	{
		if (config.ChannelsConfig.GetChannel(_channelId) == null)
		{
			throw new RestNotFoundException();
		}

		config.ChannelsConfig.RemoveSecChannel(_channelId);
	}
}
