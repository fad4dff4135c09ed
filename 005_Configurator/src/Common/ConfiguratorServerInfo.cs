using System;
using System.Collections.Generic;
using Gardalor.Config;
using Configurator.MainMenu;

namespace Configurator
{
    /// <summary>
    /// The server that the configurator is connected to: its id, the login, the edition, and the channel bindings and
    /// channels of the config as it was loaded (the base that the editors compare new channels and bindings with).
    /// </summary>
    public class ConfiguratorServerInfo
    {
        public ConfiguratorServerInfo(Guid serverId, IUserCredentials credentials, ConfigChannelBindings initialChannelBindings, List<Guid> initialChannels)
        {
            ServerId = serverId;
            Credentials = credentials;
            InitialChannelBindings = initialChannelBindings;
            InitialChannels = initialChannels ?? new List<Guid>();
        }

        public ConfiguratorServerInfo(Guid serverId, IUserCredentials credentials, LtvGorizontEdition edition = default(LtvGorizontEdition))
            : this(serverId, credentials, new ConfigChannelBindings(new Dictionary<Guid, ChannelBindings>()), new List<Guid>())
        {
            CallevelGorizontEdition = edition;
        }

        public Guid ServerId { get; private set; }

        public IUserCredentials Credentials { get; set; }

        /// <summary>The login as the older editors take it.</summary>
        public Credentials credentials
        {
            get { return Credentials as Credentials; }
            set { Credentials = value; }
        }

        public LtvGorizontEdition CallevelGorizontEdition { get; set; }

        public LtvGorizontEdition MelneDorEdition
        {
            get { return CallevelGorizontEdition; }
        }

        public ConfigChannelBindings InitialChannelBindings { get; private set; }

        public List<Guid> InitialChannels { get; private set; }

        /// <summary>Takes the saved config's bindings and channels as the new base.</summary>
        public void UpdateInfoFromConfig(ConfigChannelBindings channelBindings, List<Guid> channelIds)
        {
            InitialChannelBindings = channelBindings;
            InitialChannels = channelIds ?? new List<Guid>();
        }
    }
}
