using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

/// <summary>
/// The server's checks of archive and live-video requests: the super user may do anything; another user must
/// be known, and the channel must exist and not be forbidden to the user's group. A check that fails returns
/// the exception that refuses the request (null when it passes).
/// </summary>
public class RequestValidator : IService, IRequestValidator
{
    private readonly IAuthorizator _authorizator;
    private readonly IChannelsConfigReader _channelsConfigReader;

    public RequestValidator(IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader)
    {
        _authorizator = authorizator;
        _channelsConfigReader = channelsConfigReader;
    }

    public Exception ValidateCommonArchiveRequest(ServerRequest request, ClientData clientData)
    {
        return Validate(request.AuthInfo, request.ChannelId, true);
    }

    public Exception ValidateProxyRequest(ServerRequest request, ClientData clientData)
    {
        return Validate(request.AuthInfo, request.ChannelId, false);
    }

    public Exception ValidateProxyServerLiveStreamedRequest(ServerRequest request, ClientData clientData)
    {
        return Validate(request.AuthInfo, request.ChannelId, false);
    }

    /// <summary>The super user, a user without a group, and a user whose group may hear sound receive sound.</summary>
    public bool CanReceiveSound(ServerRequest request, ClientData clientData)
    {
        try
        {
            var user = _authorizator.TryGetAuthenticatedUser(request.AuthInfo);
            if (user == null)
                return _authorizator.AuthenticateSuperUser(request.AuthInfo);
            return user.Group == null || user.Group.CanReceiveSound;
        }
        catch (Exception e)
        {
            Logger.LogException(e, "CanReceiveSound");
            return false;
        }
    }

    private Exception Validate(AuthInfo authInfo, Guid channelId, bool archive)
    {
        try
        {
            if (_authorizator.AuthenticateSuperUser(authInfo))
                return null;
            var user = _authorizator.TryGetAuthenticatedUser(authInfo);
            if (user == null)
                return new ServerNotAuthentificatedException("Wrong login or password");
            var channel = _channelsConfigReader.FindChannelConfig(channelId);
            if (channel == null ||
                (archive ? channel.Bindings.IsArchiveForbidden(user.Group) : channel.Bindings.IsRealTimeForbidden(user.Group)))
                return new ServerAccessDeniedException("The channel is not granted to " + user.Name);
            return null;
        }
        catch (Exception e)
        {
            Logger.LogException(e, "RequestValidator");
            return e;
        }
    }
}

namespace Gardalor.ClientServer
{
    /// <summary>The checks of archive and live-video requests that processors ask before they serve a channel.</summary>
    public interface IRequestValidator
    {
        Exception ValidateCommonArchiveRequest(ServerRequest request, ClientData clientData);

        Exception ValidateProxyRequest(ServerRequest request, ClientData clientData);

        bool CanReceiveSound(ServerRequest request, ClientData clientData);
    }
}
