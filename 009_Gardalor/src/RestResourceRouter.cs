/*
 * Maps a request URL to a RestResource: the query string is cut off, a regex splits the path after
 * "/api/" into up to two name/value pairs, both values must be empty or GUIDs, and the names pick
 * the resource. Only paths whose first name is "channels" resolve, to the channel list, one
 * channel or a channel's status; the rest give 404.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects;
using System.Text.RegularExpressions;
using System;
using Gardalor.ClientServer.Rest.Objects.Channels;
using Gardalor.Monitoring;
using Gardalor.RealTimeFrameProviding;

internal class RestResourceRouter
{
    private readonly ChannelDescriptionMapper _restConverter;
    private readonly ChannelStatusMapper _restConvertUtils;
    /// <summary>
    /// Named groups are numbered 1 to 4 in order of appearance, which Resolve reads by index;
    /// "/api/channels/{id}/status" yields "channels", the id, "status" and empty.
    /// </summary>
    private const string _restUriPattern = @"\/api\/(?<param1Name>\w*)\/?(?<param1value>\S[^\/]*)?\/?(?<param2Name>\w*)?\/?(?<param2Value>\S[^\/]*)?";

    public RestResourceRouter(IVideoServerProvider videoServerProvider, IRtChannelsProvider rtChannelsProvider)
    {
        _restConverter = new ChannelDescriptionMapper();
        _restConvertUtils = new ChannelStatusMapper(videoServerProvider, rtChannelsProvider);
    }

    public RestResource Resolve(string requestUri)
    {
        // The match isn't anchored; when nothing matches, every group is empty and the name check
        // ends in 404.
        var rmatch = Regex.Match(CutRequestUri(requestUri), _restUriPattern);

        var param1Name = rmatch.Groups[1].Value;
        if (!TryParseGuidString(rmatch.Groups[2].Value, out var param1Value))
            throw new RestNotFoundException();

        var param2Name = rmatch.Groups[3].Value;
        if (!TryParseGuidString(rmatch.Groups[4].Value, out var param2Value))
            throw new RestNotFoundException();

        if (param1Name == "channels")
        {
            if (string.IsNullOrEmpty(param2Name))
                return new ChannelsResource(param1Value, _restConverter);

            if (param2Name == "status")
                return new ChannelStatusResource(param1Value, _restConvertUtils);
        }
        throw new RestNotFoundException();
    }

    private static string CutRequestUri(string uriString)
    {
        // Drops the query string so "/api/channels?x=1" resolves like "/api/channels".
        var i = uriString.IndexOf('?');
        if (i < 0)
            return uriString;

        return uriString.Substring(0, i);
    }

    private static bool TryParseGuidString(string str, out Guid guid)
    {
        guid = Guid.Empty;
        // Empty counts as success with Guid.Empty, meaning no id; "abc" fails and the caller
        // throws 404.
        return string.IsNullOrEmpty(str) || Guid.TryParse(str, out guid);
    }
}
