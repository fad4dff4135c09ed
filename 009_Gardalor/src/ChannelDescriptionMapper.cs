/*
 * Builds the REST description of one channel from the config: its id, name and disabled flag, its
 * server bindings, and the id of the sec object that contains it. ChannelsResource calls it once
 * per channel when listing.
 */
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor;
using System;
using Gardalor.Config;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Rest.Objects.Channels;

class ChannelDescriptionMapper
{
    public RestChannelDescription ToRestChannelDescription(CommonConfig config, Guid channelId)
    {
        var secChannel = config.ChannelsConfig.GetChannel(channelId);
        // A missing channel gives RestUnknownException, which ApiRequestProcessor answers with
        // 400, not 404.
        if (secChannel == null)
            throw new RestUnknownException($"channel ({channelId}) is not found in config");


        var secObject = config.ChannelsConfig.RootSecObject.FindSecObjectContainingChannelId(secChannel.Id);

        return new RestChannelDescription
        {
            Id = secChannel.Id,
            Disabled = secChannel.IsDisabled,
            Name = secChannel.Name,
            ServerBindingsSettings = ToRestServerBindingsSettings(config, channelId),
            ParentSecObjectId = secObject.Id
        };
    }

    private RestServerBindingsSettings ToRestServerBindingsSettings(CommonConfig config, Guid channelId)
    {
        // Bindings are looked up by the same channel id; their three server ids are copied as they
        // are.
        var channelBindings = config.ChannelsBindings[channelId];

        return new RestServerBindingsSettings
        {
            OwnerServerId = channelBindings.ServerId,
            ReservedServerId = channelBindings.ReservedServerId,
            ReplicationServerId = channelBindings.ReplicationServerId
        };
    }
}
