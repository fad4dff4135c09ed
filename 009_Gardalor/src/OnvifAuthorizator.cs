/*
 * Wraps another authorizator and adds one extra login: when the wrapped authorizator rejects the
 * credentials, the fixed ONVIF user name with the configured ONVIF password yields a shared User.
 * Every other check, including channel permissions, goes straight to the wrapped instance, so only
 * TryGetAuthenticatedUser behaves differently. The password hash and the enabled flag are read
 * once in the constructor, so an existing instance does not see later settings changes.
 */
using System;
using Gardalor;
using Gardalor.Config;

public sealed class OnvifAuthorizator : IService, IAuthorizator, IAuthenticator
{
    private readonly IAuthorizator _decoratedAuthorizator;
    private readonly string _onvifPasswordHash;
    private readonly bool _isOnvifEnabled;
    /// <summary>
    /// One instance, built once, is returned for every ONVIF login, so all callers share it; its
    /// group is a new UserGroup with nothing set on it here.
    /// </summary>
    private readonly User _onvifUserForRealtimeVideo;

    public OnvifAuthorizator(IAuthorizator originalAuthorizator, OnvifServerSettings onvifSettings)
    {
        _decoratedAuthorizator = originalAuthorizator;
        // Hashed once here, so each login check in TryGetAuthenticatedUser only compares strings.
        _onvifPasswordHash = MD5Helper.MD5HashWithCheckEmpty(onvifSettings.PlainPassword);
        _isOnvifEnabled = onvifSettings.IsEnabled;
        _onvifUserForRealtimeVideo = new User
        {
            Group = new UserGroup()
        };
    }

    public User TryGetAuthenticatedUser(AuthInfo authInfo)
    {
        // The wrapped authorizator is asked first, so an account it accepts, even one with the
        // ONVIF user name, is returned before the ONVIF check runs.
        var authenticatedUser = _decoratedAuthorizator.TryGetAuthenticatedUser(authInfo);
        if (authenticatedUser != null)
        {
            return authenticatedUser;
        }

        // All three must hold: ONVIF is enabled, the name matches OnvifUserName exactly
        // (case-sensitive), and the supplied Password equals the stored hash ignoring case, so the
        // caller has to send the hash and not the plain password.
        if (_isOnvifEnabled &&
            authInfo.UserName == OnvifConstants.OnvifUserName &&
            authInfo.Password.Equals(_onvifPasswordHash, StringComparison.OrdinalIgnoreCase))
        {
            return _onvifUserForRealtimeVideo;
        }

        return null;
    }

    public bool AuthenticateUser(AuthInfo authInfo)
    {
        // The cast throws InvalidCastException if the wrapped object does not also implement
        // IAuthenticator; the same holds for the next two methods.
        return ((IAuthenticator)_decoratedAuthorizator).AuthenticateUser(authInfo);
    }

    public bool AuthenticateSuperUser(AuthInfo authInfo)
    {
        return ((IAuthenticator)_decoratedAuthorizator).AuthenticateSuperUser(authInfo);
    }

    public bool IsUserBlocked(AuthInfo authInfo)
    {
        return ((IAuthenticator)_decoratedAuthorizator).IsUserBlocked(authInfo);
    }

    /// <summary>
    /// Always throws, so this wrapper can never be used to look up configured users.
    /// </summary>
    public User FindUserInConfig(AuthInfo authInfo)
    {
        throw new NotSupportedException(
            "This method is supposed to be called from client modules, but is called from server ONVIF module.");
    }

    public bool CanConfigure(AuthInfo authInfo)
    {
        return _decoratedAuthorizator.CanConfigure(authInfo);
    }

    public bool IsGrantedRtForUser(AuthInfo authInfo, Guid channelId)
    {
        return _decoratedAuthorizator.IsGrantedRtForUser(authInfo, channelId);
    }

    public bool IsGrantedRtForUser(User user, Guid channelId)
    {
        return _decoratedAuthorizator.IsGrantedRtForUser(user, channelId);
    }

    public bool IsGrantedArchiveForUser(AuthInfo authInfo, Guid channelId)
    {
        return _decoratedAuthorizator.IsGrantedArchiveForUser(authInfo, channelId);
    }

    public bool IsGrantedArchiveForUser(User user, Guid channelId)
    {
        return _decoratedAuthorizator.IsGrantedArchiveForUser(user, channelId);
    }

    public bool IsGrantedRtForGroup(UserGroup userGroup, Guid channelId)
    {
        return _decoratedAuthorizator.IsGrantedRtForGroup(userGroup, channelId);
    }

    public bool IsGrantedArchiveForGroup(UserGroup userGroup, Guid channelId)
    {
        return _decoratedAuthorizator.IsGrantedArchiveForGroup(userGroup, channelId);
    }
}
