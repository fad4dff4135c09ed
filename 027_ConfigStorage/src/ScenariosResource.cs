/*
 * Exposes the scenario list of one channel: Get converts the channel's scenarios to REST objects,
 * and Put deserializes a JSON array of RestScenario and applies it to the channel through
 * ScenarioConverter.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer.Rest.Exceptions;
using ConfigStorage.Rest.Objects.Channels.Scenarios;
using Newtonsoft.Json;

internal class ScenariosResource : RestResource
{
    private readonly Guid _channelId;
    private readonly ScenarioConverter _scenarioConverter;
    public ScenariosResource(Guid channelId, ScenarioConverter scenarioConverter)
    {
        _channelId = channelId;
        _scenarioConverter = scenarioConverter;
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
        return _scenarioConverter.ToRestScenarios(channel);
    }
    public override void Put(Gardalor.Config.CommonConfig config, string item)
    {
        if (_channelId == Guid.Empty)
            throw new RestNotFoundException();
        var channel = config.ChannelsConfig.GetChannel(_channelId);
        if (channel == null)
            throw new RestNotFoundException();
        var scenarios = JsonConvert.DeserializeObject<List<RestScenario>>(item);
        // The change lands on the config passed in, which ConfigureRequestProcessor has cloned and
        // later checks and saves.
        _scenarioConverter.ModifySecChannel(channel, scenarios);
    }
}
