/*
 * Turns a /configure URL into the RestResource that will serve it. The path, without its query
 * string, is matched for up to four segments: resource name, optional id, sub-resource name and
 * optional sub-id, where ids must be empty or valid GUIDs. The names then select a resource class,
 * which receives the ids and one of the mapper instances created once in the constructor.
 */
using System;
using System.Text.RegularExpressions;
using Gardalor;
using Gardalor.ClientServer.Rest.Exceptions;

internal class RestResourceRouter
{
    private readonly ChannelRestMapper _channelMapper;
    private readonly SecObjectMapper _secObjectMapper;
    private readonly RestViewProfileMapper _viewProfileMapper;
    private readonly RestUserMapper _userMapper;
    private readonly GroupConverter _groupConverter;
    private readonly RestServerMapper _serverMapper;
    private readonly ScenarioConverter _scenarioConverter;
    private readonly PeopleCounterMapper _peopleCounterMapper;
    private readonly DeviceManufacturerMapper _deviceManufacturerMapper;
    /// <summary>
    /// For /configure/groups/{id}/users/{id2} the four groups capture groups, id, users and id2;
    /// each segment may be absent.
    /// </summary>
    private const string UrlPattern = "\\/configure\\/(?<param1Name>\\w*)\\/?(?<param1value>\\S[^\\/]*)?\\/?(?<param2Name>\\w*)?\\/?(?<param2Value>\\S[^\\/]*)?";
    public RestResourceRouter(DeviceCapabilities archiveSupportChecker)
    {
        _channelMapper = new ChannelRestMapper(archiveSupportChecker);
        _secObjectMapper = new SecObjectMapper(_channelMapper);
        _viewProfileMapper = new RestViewProfileMapper();
        _userMapper = new RestUserMapper();
        _groupConverter = new GroupConverter();
        _serverMapper = new RestServerMapper();
        _scenarioConverter = new ScenarioConverter();
        _peopleCounterMapper = new PeopleCounterMapper();
        _deviceManufacturerMapper = new DeviceManufacturerMapper(archiveSupportChecker);
    }
    public RestResource ResolveResource(string url)
    {
        // If the URL lacks /configure/, the match fails, every group value is empty and the lookup
        // ends in RestNotFoundException.
        var match = Regex.Match(StripQuery(url), UrlPattern);
        // Named groups take numbers 1 to 4 in order of appearance, since the pattern has no
        // unnamed groups.
        string resourceName = match.Groups[1].Value;
        Guid resourceId;
        if (! TryParseOptionalGuid(match.Groups[2].Value, out resourceId))
            throw new RestNotFoundException();
        string subResourceName = match.Groups[3].Value;
        Guid subResourceId;
        if (! TryParseOptionalGuid(match.Groups[4].Value, out subResourceId))
            throw new RestNotFoundException();
        // A known resource name with an unknown sub-resource name falls through the later checks
        // to 404.
        if (resourceName == "channels")
        {
            if (string.IsNullOrEmpty(subResourceName))
                return new ChannelsController(resourceId, _channelMapper);
            if (subResourceName == "scenarios")
                return new ScenariosResource(resourceId, _scenarioConverter);
            if (subResourceName == "peoplecounter")
                return new PeopleCounterResource(resourceId, _peopleCounterMapper);
        }
        if (resourceName == "groups")
        {
            if (string.IsNullOrEmpty(subResourceName))
                return new GroupsController(resourceId, _groupConverter);
            if (subResourceName == "users")
                return new GroupUsersResource(resourceId, subResourceId, _userMapper);
        }
        // users, secobjects, viewprofiles and devicemanufacturers ignore any sub-resource segment.
        if (resourceName == "users")
            return new UserResource(resourceId, _userMapper);
        if (resourceName == "secobjects")
            return new SecObjectResource(resourceId, _secObjectMapper);
        if (resourceName == "servers")
        {
            if (string.IsNullOrEmpty(subResourceName))
                return new ServerResource(resourceId, _serverMapper);
            if (subResourceName == "channels")
                return new ServerChannelsResource(resourceId, subResourceId, _channelMapper);
        }
        if (resourceName == "viewprofiles")
            return new ViewProfileResource(resourceId, _viewProfileMapper);
        if (resourceName == "devicemanufacturers")
            return new RootResource(resourceId, _deviceManufacturerMapper);
        throw new RestNotFoundException();
    }
    private static string StripQuery(string url)
    {
        // Without this, /configure/users?x=1 would put ?x=1 in the id group, fail GUID parsing and
        // give 404.
        int queryStart = url.IndexOf('?');
        if (queryStart < 0)
            return url;
        return url.Substring(0, queryStart);
    }
    private static bool TryParseOptionalGuid(string text, out Guid value)
    {
        value = Guid.Empty;
        // Empty text is accepted and leaves Guid.Empty; other text must parse, so abc fails and
        // the router answers 404.
        return string.IsNullOrEmpty(text) || Guid.TryParse(text, out value);
    }
}
