/*
 * Exposes the people-counter settings of one channel: Get maps the channel to
 * RestPeopleCounterSettings, and Put deserializes the JSON body into that type and applies it to
 * the channel through PeopleCounterMapper.
 */
using System;
using Gardalor;
using Gardalor.ClientServer.Rest.Exceptions;
using ConfigStorage.Rest.Objects.Channels.PeopleCounting;
using Newtonsoft.Json;

internal class PeopleCounterResource : RestResource
{
    private readonly Guid _channelId;
    private readonly PeopleCounterMapper _peopleCounterMapper;
    public PeopleCounterResource(Guid channelId, PeopleCounterMapper peopleCounterMapper)
    {
        _channelId = channelId;
        _peopleCounterMapper = peopleCounterMapper;
    }
    public override object Get(Gardalor.Config.CommonConfig config)
    {
        // An empty id, as when the URL has no channel segment, and an unknown channel both give
        // 404.
        if (_channelId == Guid.Empty)
            throw new RestNotFoundException();
        var channel = config.ChannelsConfig.GetChannel(_channelId);
        if (channel == null)
            throw new RestNotFoundException();
        return _peopleCounterMapper.ToRestPeopleCounterSettings(channel);
    }
    public override void Put(Gardalor.Config.CommonConfig config, string item)
    {
        if (_channelId == Guid.Empty)
            throw new RestNotFoundException();
        var channel = config.ChannelsConfig.GetChannel(_channelId);
        if (channel == null)
            throw new RestNotFoundException();
        var settings = JsonConvert.DeserializeObject<RestPeopleCounterSettings>(item);
        // The change lands on the config passed in, which ConfigureRequestProcessor has cloned and
        // later checks and saves.
        _peopleCounterMapper.ModifySecChannel(channel, settings);
    }
}
