using Gardalor;
using System;
using Backend.Tests.ClientServer009;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.Configurator005srv
{
    /// <summary>
    /// The apply's push of the config to the server (009's single-server storage processors): after the save, the apply
    /// takes the stored revision only when the storage tells that it was saved over the configurator's own revision.
    /// </summary>
    public class ApplyRevisionTests
    {
        [Fact]
        public void Apply_TheSavedRevisionTellsTheRevisionItWasSavedOver_AStaleCopyIsRefused()
        {
            using (var server = new TestServer())
            {
                server.States.State = ServerStates.Started;   // past its licence check: the whole config needs it
                var storage = new MemoryStorage(server);
                server.Services[typeof(ISingleServerConfigReader)] = storage;
                server.Services[typeof(IServerConfigWriter)] = storage;
                server.Config.RevId = Guid.NewGuid();
                var sender = new ConfigProviderRequestSender(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword), 10000);
                var config = sender.GetFullConfig();
                var applied = config.RevId;

                config.CheckChannelBindingsInConfig();
                sender.SaveConfig(config);

                var info = sender.GetStorageConfigInfo();
                Assert.Equal(applied, info.PrevRevId);
                Assert.NotEqual(applied, info.RevId);
                Assert.Equal(info.RevId, sender.GetFullConfig().RevId);
                // A second configurator still holding the applied revision is refused.
                config.RevId = applied;
                Assert.Throws<Gardalor.ConfigProviderException>(() => sender.SaveConfig(config));
            }
        }

        [Fact]
        public void Apply_DropsTheBindingsOfChannelsNoLongerInTheConfig()
        {
            var config = new CommonConfig();
            var kept = new SecChannel { Id = Guid.NewGuid() };
            config.ChannelsConfig.SecChannels.Add(kept);
            var removedId = Guid.NewGuid();
            config.ChannelsBindings[kept.Id] = new ChannelBindings();
            config.ChannelsBindings[removedId] = new ChannelBindings();

            config.CheckChannelBindingsInConfig();

            Assert.True(config.ChannelsBindings.ContainsKey(kept.Id));
            Assert.False(config.ChannelsBindings.ContainsKey(removedId));
        }

        /// <summary>The server's kept configuration, in memory: the test server's own.</summary>
        private sealed class MemoryStorage : ISingleServerConfigReader, IServerConfigWriter
        {
            private readonly TestServer _server;
            private readonly Guid _serverId = Guid.NewGuid();

            public MemoryStorage(TestServer server)
            {
                _server = server;
            }

            public SingleServerConfig TryGetSingleServerConfig()
            {
                return new SingleServerConfig((CommonConfig)SerializationHelper.Deserialize(SerializationHelper.Serialize(_server.Config)));
            }

            public Guid TryGetServerId() { return _serverId; }

            public ServerSettings TryGetServerSettings() { return null; }

            public int GetServerPort() { return _server.Port; }

            public void SaveSingleServerConfig(SingleServerConfig singleServerConfig) { _server.Config = singleServerConfig.Config; }

            public void SaveServerSettings(ServerSettings serverSettings) { }

            public Guid GenerateServerId() { return _serverId; }

            public ServerSettings GenerateNewServerSettings() { return new ServerSettings(); }
        }
    }
}
