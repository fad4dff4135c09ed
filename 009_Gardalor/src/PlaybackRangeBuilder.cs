/*
 * Answers a parameter request that may ask only for "position" by turning the stream's last login
 * time into an open-ended Range header value.
 */
using System.Collections.Specialized;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;

class PlaybackRangeBuilder
{
    private readonly ILastLoginProvider _lastLoginProvider;

    public PlaybackRangeBuilder(ILastLoginProvider lastLoginProvider)
    {
        _lastLoginProvider = lastLoginProvider;
    }

    public NameValueCollection GetParameters(string[] parameterNames, string shortUrl, AuthInfo authInfo)
    {
        // An empty request returns an empty collection without a login lookup.
        if (parameterNames.Length == 0)
            return new NameValueCollection();

        // Any name other than "position" rejects the whole request.
        if (!parameterNames.All(name => name == "position"))
        {
            var names = string.Join(", ", parameterNames);
            throw new RtspBadRequestException($"Parameters {names} are not supported.");
        }

        var lastLogin = _lastLoginProvider.GetLastLogin(shortUrl, authInfo);
        if (!lastLogin.HasValue)
            return new NameValueCollection();

        // The value has the form clock=yyyyMMddTHHmmssZ- with no end time.
        return new NameValueCollection
        {
            { "Range", $"clock={lastLogin.Value:yyyyMMddTHHmmss}Z-" }
        };
    }
}
