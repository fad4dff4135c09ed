using System;
using System.IO;
using System.Net;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

/// <summary>Where the channels of the configuration run.</summary>
internal static class ChannelSupport
{
    /// <summary>
    /// The channel runs on this server: it is bound to this server (ServerContext's id), or to no server of the
    /// configuration that the server's channels reader knows.
    /// </summary>
    public static bool IsLocalChannel(Guid channelId)
    {
        var reader = ServicesProvider.Instance.GetService(typeof(IChannelsConfigReader)) as IChannelsConfigReader;
        var channel = reader == null ? null : reader.FindChannelConfig(channelId);
        if (channel == null || channel.Bindings.ServerId == Guid.Empty)
            return true;
        return channel.Bindings.ServerId == ServerContext.GetServerId();
    }
}

/// <summary>Answers a client's request with the answer of the server that runs its channel.</summary>
internal static class RequestForwarder
{
    public static void Forward(HttpListenerContext context, ProxyClient proxyClient, string serverUrl, int timeoutMs)
    {
        byte[] body;
        using (var input = new MemoryStream())
        {
            context.Request.InputStream.CopyTo(input);
            body = input.ToArray();
        }
        var url = serverUrl.TrimEnd('/') + context.Request.RawUrl;
        try
        {
            using (var answer = proxyClient.Send(context.Request.HttpMethod, url, context.Request.Headers["Authorization"], body, timeoutMs))
            using (var stream = answer.GetResponseStream())
            {
                context.Response.StatusCode = (int)answer.StatusCode;
                context.Response.ContentType = answer.ContentType;
                stream.CopyTo(context.Response.OutputStream);
            }
        }
        catch (WebException e)
        {
            Logger.LogException(e, "Forwarding " + context.Request.RawUrl + " to " + serverUrl);
            context.Response.StatusCode = (int)HttpStatusCode.BadGateway;
        }
    }
}

/// <summary>
/// The defaults of a new channel: the first free automatic name, and the scenario actions that the registered
/// event types ask for by default (recording on or off, an alarm).
/// </summary>
internal class ChannelDefaults
{
    private readonly ChannelsConfig _channelsConfig;

    public ChannelDefaults(ChannelsConfig channelsConfig)
    {
        _channelsConfig = channelsConfig;
    }

    /// <summary>"Channel N" (in the user's language) with the smallest N that no channel's name has.</summary>
    public string getNextAutomaticChannelName()
    {
        for (int number = 1; ; number++)
        {
            var name = string.Format("{0} {1}", Localization.Strings.Configurator.ChannelsConfigEditor.ChannelName, number);
            if (_channelsConfig.SecChannels.TrueForAll(c => c.Name != name))
                return name;
        }
    }

    public void FillDefaultActionsForSecChannel(SecChannel channel)
    {
        foreach (var description in CameraServiceFactory.GetInstance().EventDescriptions.Values)
        {
            foreach (var byDefault in description.ActionsByDefault)
            {
                Gardalor.Action_.IAction action = null;
                if (byDefault is Gardalor.RealTimeFrameProviding.EventEnableRecordingByDefault)
                    action = new Gardalor.Action_.EnableRecAction(RecordInitiatorTypes.ScenarioAction);
                else if (byDefault is Gardalor.RealTimeFrameProviding.EventDisableRecordingByDefault)
                    action = new Gardalor.Action_.DisableRecAction(RecordInitiatorTypes.ScenarioAction);
                else if (byDefault is Gardalor.RealTimeFrameProviding.EventGeneratesAlarmByDefault)
                    action = new Gardalor.Action_.GenerateAlarmAction();
                if (action == null)
                    continue;
                if (!channel.EventHandlers.ContainsKey(description.GUID))
                    channel.EventHandlers[description.GUID] = new System.Collections.Generic.List<Gardalor.Scenario.ScenarioAction>();
                var scenarioAction = new Gardalor.Scenario.ScenarioAction { Action = action, OwnerChannelId = channel.Id };
                scenarioAction.ChannelIdList.Add(channel.Id);
                channel.EventHandlers[description.GUID].Add(scenarioAction);
            }
        }
    }
}

/// <summary>A channel of the configuration as the device-capability queries take it (its external ports).</summary>
internal class SecChannelPortsSource : ChannelDescriptor
{
    private readonly SecChannel _channel;

    public SecChannelPortsSource(SecChannel channel)
    {
        _channel = channel;
    }

    public System.Collections.Generic.Dictionary<int, Gardalor.RealTimeFrameProviding.ExternalNetworkPortInfo> ExternalNetworkPorts
    {
        get { return _channel.ExternalNetworkPorts; }
    }
}
