/*
 * Answers GET for channel descriptions: every channel when the URL carried no id, otherwise the
 * one channel with that id.
 */
using Gardalor;
using System;
using Gardalor.ClientServer;
using Gardalor.Config;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects.Channels;

internal class ChannelsResource : RestResource
{
    private readonly Guid _id;
    private readonly ChannelDescriptionMapper _restConverter;

    public ChannelsResource(Guid id, ChannelDescriptionMapper restConverter)
    {
        _id = id;
        _restConverter = restConverter;
    }

    public override object Get(CommonConfig config)
    {
        // The router leaves the id as Guid.Empty when the URL has no id segment, so
        // "/api/channels" lists every channel.
        if (_id == Guid.Empty)
        {
            return config.ChannelsConfig.SecChannels.Select(sc => _restConverter.ToRestChannelDescription(config, sc.Id)).ToList();
        }
        else
        {
            // Checked here so an unknown id gives 404 instead of the mapper's 400.
            if (config.ChannelsConfig.GetChannel(_id) == null)
                throw new RestNotFoundException();
            return _restConverter.ToRestChannelDescription(config, _id);
        }
    }
}
