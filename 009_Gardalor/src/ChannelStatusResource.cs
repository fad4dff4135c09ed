/*
 * Answers GET for one channel's live status, looking the channel up by the id taken from the URL
 * and passing it to ChannelStatusMapper.
 */
using System;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;

internal class ChannelStatusResource : RestResource
{
    private readonly Guid _id;
    private readonly ChannelStatusMapper _restConverter;

    public ChannelStatusResource(Guid id, ChannelStatusMapper restConverter)
    {
        _id = id;
        _restConverter = restConverter;
    }

    public override object Get(CommonConfig config)
    {
        var secChannel = config.ChannelsConfig.GetChannel(_id);
        // An id not in the config gives 404.
        if (secChannel == null)
            throw new RestNotFoundException();
        return _restConverter.ToRestChannelsStatus(secChannel);
    }
}
