using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Config.ConfigProviding
{
    /// <summary>Which server of the system serves a channel.</summary>
    public interface IServerForChannelResolver
    {
        /// <summary>The channel's server, or null when the configuration has no such channel or server.</summary>
        SecServer GetServerForChannel(Guid channelId);
    }

    /// <summary>The program's resolver of channel servers, as its builder sets it.</summary>
    public static class ServerForChannelResolverHolder
    {
        public static IServerForChannelResolver ServerForChannelResolver { get; private set; }

        public static void SetServerForChannelResolver(IServerForChannelResolver resolver)
        {
            ServerForChannelResolver = resolver;
        }
    }
}

namespace Gardalor.ConfigAcquiring
{
    /// <summary>
    /// The channels of the configuration that a config reader gives: each with its bindings, the server that serves
    /// it, and the connection through that server (for a program that takes a channel's video from the server).
    /// </summary>
    public class ChannelsConfigReader : IService, IChannelsConfigReader, IServerForChannelResolver
    {
        private readonly ICommonConfigReader _commonConfigReader;

        public ChannelsConfigReader(ICommonConfigReader commonConfigReader)
        {
            _commonConfigReader = commonConfigReader;
        }

        public IServerForChannelResolver ServerForChannelResolver
        {
            get { return this; }
        }

        public bool ConfigExists
        {
            get { return _commonConfigReader.GetCommonConfig() != null; }
        }

        public IEnumerable<SecChannel> SecChannels
        {
            get
            {
                var config = _commonConfigReader.GetCommonConfig();
                return config == null ? Enumerable.Empty<SecChannel>() : config.ChannelsConfig.SecChannels;
            }
        }

        public ChannelFullConfig FindChannelConfig(Guid channelId)
        {
            var config = _commonConfigReader.GetCommonConfig();
            var channel = config == null ? null : config.ChannelsConfig.GetChannel(channelId);
            if (channel == null)
                return null;
            ChannelBindings bindings;
            if (!config.ChannelsBindings.TryGetValue(channelId, out bindings))
                bindings = new ChannelBindings();
            return new ChannelFullConfig(channel, bindings);
        }

        public SecServer GetServerForChannel(Guid channelId)
        {
            var config = _commonConfigReader.GetCommonConfig();
            var channel = config == null ? null : config.ChannelsConfig.GetChannel(channelId);
            return channel == null ? null : config.GetServer(channel.ServerId);
        }

        /// <summary>
        /// The channel's connection as a program that proxies it sees it: the address of the channel's server, the
        /// channel's device type, sound and PTZ, and the channel's own login; null for an unknown channel.
        /// </summary>
        public ConnectionParameters ExtractProxyConnectionParameters(Guid channelId)
        {
            var channel = FindChannelConfig(channelId);
            if (channel == null)
                return null;
            var server = GetServerForChannel(channelId);
            var chDef = channel.ChDef;
            return new ConnectionParameters(channelId, server == null ? null : server.Ip, 0, chDef.DevTypeId, false, false,
                chDef.IsSoundOn, chDef.IsTransmitSoundOn, chDef.Login, chDef.Password, false, chDef.IsPTZ, false, false,
                null, null, null, null, false, false, false);
        }
    }
}
