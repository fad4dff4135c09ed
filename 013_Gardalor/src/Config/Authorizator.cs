using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Config
{
    /// <summary>
    /// The server's IAuthorizator, IChannelsConfigReader and IGeneralConfigParamsReader over the configuration
    /// it runs: credentials are checked against the super user and the users (name without case, password hash
    /// without case); a user's rights to a channel come from the channel's bindings for the user's group. With no
    /// configuration nobody is authenticated.
    /// </summary>
    public class Authorizator : IService, IAuthorizator, IChannelsConfigReader, IGeneralConfigParamsReader
    {
        private readonly ICommonConfigReader _configReader;

        public Authorizator(ICommonConfigReader configReader)
        {
            if (configReader == null)
                throw new ArgumentNullException("configReader");
            _configReader = configReader;
        }

        private CommonConfig Config
        {
            get { return _configReader.GetCommonConfig(); }
        }

        public bool ConfigExists
        {
            get { return Config != null; }
        }

        public string Name
        {
            get { return Config == null ? string.Empty : Config.Name; }
        }

        public Guid Id
        {
            get { return Config == null ? Guid.Empty : Config.Id; }
        }

        public Guid RevId
        {
            get { return Config == null ? Guid.Empty : Config.RevId; }
        }

        public DateTime TimeStamp
        {
            get { return Config == null ? DateTime.MinValue : Config.TimeStamp; }
        }

        public bool AuthenticateSuperUser(AuthInfo authInfo)
        {
            var config = Config;
            return config != null && authInfo != null && !string.IsNullOrEmpty(config.SuperUser) &&
                   string.Equals(config.SuperUser, authInfo.UserName, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(config.SuperPass ?? string.Empty, authInfo.Password, StringComparison.OrdinalIgnoreCase);
        }

        public bool AuthenticateUser(AuthInfo authInfo)
        {
            return TryGetAuthenticatedUser(authInfo) != null;
        }

        public bool IsUserBlocked(AuthInfo authInfo)
        {
            var user = FindUserInConfig(authInfo);
            return user != null && user.IsBlocked;
        }

        public User FindUserInConfig(AuthInfo authInfo)
        {
            var config = Config;
            if (config == null || authInfo == null)
                return null;
            return config.Users.FirstOrDefault(u => string.Equals(u.Name, authInfo.UserName, StringComparison.OrdinalIgnoreCase));
        }

        public User TryGetAuthenticatedUser(AuthInfo authInfo)
        {
            var user = FindUserInConfig(authInfo);
            if (user == null || user.IsBlocked ||
                !string.Equals(user.Password ?? string.Empty, authInfo.Password, StringComparison.OrdinalIgnoreCase))
                return null;
            return user;
        }

        public bool CanConfigure(AuthInfo authInfo)
        {
            if (AuthenticateSuperUser(authInfo))
                return true;
            var user = TryGetAuthenticatedUser(authInfo);
            return user != null && user.Group != null && user.Group.CanConfigure;
        }

        public bool IsGrantedRtForUser(AuthInfo authInfo, Guid channelId)
        {
            return AuthenticateSuperUser(authInfo) || IsGrantedRtForUser(TryGetAuthenticatedUser(authInfo), channelId);
        }

        public bool IsGrantedRtForUser(User user, Guid channelId)
        {
            return user != null && IsGrantedRtForGroup(user.Group, channelId);
        }

        public bool IsGrantedArchiveForUser(AuthInfo authInfo, Guid channelId)
        {
            return AuthenticateSuperUser(authInfo) || IsGrantedArchiveForUser(TryGetAuthenticatedUser(authInfo), channelId);
        }

        public bool IsGrantedArchiveForUser(User user, Guid channelId)
        {
            return user != null && IsGrantedArchiveForGroup(user.Group, channelId);
        }

        public bool IsGrantedRtForGroup(UserGroup userGroup, Guid channelId)
        {
            var channel = FindChannelConfig(channelId);
            return channel != null && !channel.Bindings.IsRealTimeForbidden(userGroup);
        }

        public bool IsGrantedArchiveForGroup(UserGroup userGroup, Guid channelId)
        {
            var channel = FindChannelConfig(channelId);
            return channel != null && !channel.Bindings.IsArchiveForbidden(userGroup);
        }

        public ChannelFullConfig FindChannelConfig(Guid channelId)
        {
            var config = Config;
            var channel = config == null ? null : config.ChannelsConfig.GetChannel(channelId);
            if (channel == null)
                return null;
            ChannelBindings bindings;
            config.ChannelsBindings.TryGetValue(channelId, out bindings);
            return new ChannelFullConfig(channel, bindings);
        }

        public IEnumerable<SecChannel> SecChannels
        {
            get
            {
                var config = Config;
                return config == null ? Enumerable.Empty<SecChannel>() : config.ChannelsConfig.SecChannels;
            }
        }
    }
}
