/*
 * Pairs a channel id with the provider used to look up its server, as the object handed to the
 * server-binding validator.
 */
using Configurator.Common;
using System;

namespace Configurator.SettingsValidator
{
    internal class ChannelBindingToServer
    {
        public IChannelServerProvider ChannelServerProvider { get; }

        public Guid ChannelId { get; }

        public ChannelBindingToServer(Guid channelId, IChannelServerProvider channelServerProvider)
        {
            ChannelId = channelId;
            ChannelServerProvider = channelServerProvider;
        }
    }
}
