/*
 * Answers channel and user questions for the RTSP server. Channel lookups go to the channel config
 * reader, and credential and rights checks go to the authorizator.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.Config;

class RtspServerConfigsProvider : IChannelAccessController
{
    private readonly bool _isMjpegAllowed;
    private readonly IAuthorizator _authorizator;
    private readonly IChannelsConfigReader _channelsConfigReader;
    public bool IsMjpegAllowed { get { return _isMjpegAllowed; } }

    /// <summary>
    /// Read from WMEncodersHelper.IsAnyChannelSettingsExist on every access, not from constructor
    /// state.
    /// </summary>
    public bool IsAuthorizationDisabled { get { return WMEncodersHelper.IsAnyChannelSettingsExist(); } }

    public RtspServerConfigsProvider(bool isMjpegAllowed, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader)
    {
        _isMjpegAllowed = isMjpegAllowed;
        _authorizator = authorizator;
        _channelsConfigReader = channelsConfigReader;
    }

    public IChannelDescription GetChannelById(Guid id)
    {
        var chConfig = _channelsConfigReader.FindChannelConfig(id);
        return chConfig == null ? null : chConfig.ChDef;
    }

    public IChannelDescription GetChannelByIndex(int num)
    {
        // The index is zero-based; a negative or too large index yields null instead of throwing.
        return _channelsConfigReader.SecChannels.ElementAtOrDefault(num);
    }

    public User TryGetAuthorizedUser(string login, string password)
    {
        // Credentials are always checked as a local, not external, user.
        var authInfo = new AuthInfo { UserName = login, Password = password, IsExternalUser = false };

        var user = _authorizator.TryGetAuthenticatedUser(authInfo);
        return user;
    }

    public bool IsChannelForbidden(User user, Guid channelId, bool isArchiveMode)
    {
        // A channel with no config is always treated as forbidden; otherwise live and archive
        // access are granted separately.
        if (_channelsConfigReader.FindChannelConfig(channelId) == null) return true;
        if (!isArchiveMode) return (!_authorizator.IsGrantedRtForUser(user, channelId));
        return !_authorizator.IsGrantedArchiveForUser(user, channelId);
    }
}
