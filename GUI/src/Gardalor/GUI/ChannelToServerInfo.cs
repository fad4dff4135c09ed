using System;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.ConfigAcquiring;
using Gardalor.GUI.Authentication;

namespace Gardalor.GUI
{
    /// <summary>Where the client sends a channel's requests: the address of the channel's server and the login for it.</summary>
    public interface IChannelToServerInfoProvider
    {
        /// <summary>The address that the typed requests of the channel's server are posted to; null for an unknown channel.</summary>
        string GetServerUrl(Guid channelId);

        /// <summary>The client's login for the channel's server; null before the client signed in.</summary>
        AuthInfo GetAuthInfo(Guid channelId);
    }

    public interface IChannelToServerInfoProviderFactory
    {
        IChannelToServerInfoProvider GetChannelToServerInfoProvider();
    }

    /// <summary>The channels' servers as the system's configuration names them, with the login the client signed in with.</summary>
    public class ChannelToServerInfoProviderFactory : IChannelToServerInfoProviderFactory, IService
    {
        private readonly ICommonConfigReader _commonConfigReader;

        public ChannelToServerInfoProviderFactory(ICommonConfigReader commonConfigReader)
        {
            if (commonConfigReader == null)
                throw new ArgumentNullException("commonConfigReader");
            _commonConfigReader = commonConfigReader;
        }

        public IChannelToServerInfoProvider GetChannelToServerInfoProvider()
        {
            return new Provider(new ChannelsConfigReader(_commonConfigReader), CachedQuickLoginUserInfoRepository.GetAuthInfo);
        }

        internal sealed class Provider : IChannelToServerInfoProvider
        {
            private readonly IServerForChannelResolver _resolver;
            private readonly Func<AuthInfo> _getAuthInfo;

            public Provider(IServerForChannelResolver resolver, Func<AuthInfo> getAuthInfo)
            {
                _resolver = resolver;
                _getAuthInfo = getAuthInfo;
            }

            public string GetServerUrl(Guid channelId)
            {
                var server = _resolver.GetServerForChannel(channelId);
                return server == null ? null : ServicesProvider.GetServerConfigUpdateServiceUrl(server.Ip, server.Port);
            }

            public AuthInfo GetAuthInfo(Guid channelId)
            {
                return _getAuthInfo();
            }
        }
    }
}
