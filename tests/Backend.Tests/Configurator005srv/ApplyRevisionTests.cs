using Gardalor;
using System;
using System.Threading.Tasks;
using Backend.Tests.ClientServer009;
using Backend.Tests.Configurator005b;
using Configurator;
using Configurator.TabApplying;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.Configurator005srv
{
    /// <summary>
    /// The apply's push of the config to the server (ApplyCommonConfigLogic against 009's single-server storage processors):
    /// the plans, then the config; after the save, the apply takes the stored revision only when the storage tells that it
    /// was saved over the configurator's own revision.
    /// </summary>
    public class ApplyRevisionTests
    {
        [Fact]
        public async Task Apply_PushesTheConfigAndTakesTheStoredRevision_AStaleCopyIsRefusedAndTold()
        {
            using (var server = new TestServer())
            {
                server.States.State = ServerStates.Started;   // past its licence check: the whole config needs it
                var storage = new MemoryStorage(server);
                server.Services[typeof(ISingleServerConfigReader)] = storage;
                server.Services[typeof(IServerConfigWriter)] = storage;
                server.Config.RevId = Guid.NewGuid();
                var login = new Credentials("127.0.0.1", server.Port, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword));
                var sender = new ConfigProviderRequestSender(server.Url, login.AuthInfo, 10000);
                var config = sender.GetFullConfig();
                var applied = config.RevId;
                config.Name = "Applied";
                config.Plans = null;
                var messages = new UserMessages();
                var logic = new ApplyCommonConfigLogic(new ConfiguratorServerInfo(Guid.NewGuid(), login), config, messages, messages);
                CommonConfig updated = null;
                logic.ConfigUpdated += c => updated = c;

                Assert.True(await logic.StartApplyingAsync());

                Assert.Same(config, updated);
                Assert.Equal("Applied", server.Config.Name);
                Assert.Equal(Guid.Empty, Assert.Single(server.Config.Plans).Id);   // the root plan, made for a config without plans
                Assert.NotEqual(applied, config.RevId);
                Assert.Equal(server.Config.RevId, config.RevId);
                Assert.Equal(applied, config.PrevRevId);
                Assert.Empty(messages.Shown);

                // A second configurator still holding the applied revision is refused, and its user told.
                var stale = sender.GetFullConfig();
                stale.RevId = applied;
                stale.Name = "Lost";
                Assert.False(await new ApplyCommonConfigLogic(new ConfiguratorServerInfo(Guid.NewGuid(), login), stale, messages, messages).StartApplyingAsync());
                Assert.Single(messages.Shown);
                Assert.Equal("Applied", server.Config.Name);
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
