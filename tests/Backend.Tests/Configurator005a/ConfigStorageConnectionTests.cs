using System;
using System.Collections.Generic;
using Backend.Tests.ClientServer009;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Xunit;

namespace Backend.Tests.Configurator005a
{
    /// <summary>
    /// The configurator's connection to a system: its config provider (ConfigProviderRequestSender) asks a running
    /// server's processors for the storage and the whole configuration and saves it back; the server's refusals come
    /// back as the provider's exceptions that the connection screens tell apart.
    /// </summary>
    public class ConfigStorageConnectionTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly Guid _serverId = Guid.NewGuid();

        public ConfigStorageConnectionTests()
        {
            var storage = new MemoryStorage(_server, _serverId);
            _server.Services[typeof(ISingleServerConfigReader)] = storage;
            _server.Services[typeof(IServerConfigWriter)] = storage;
            _server.Config.RevId = Guid.NewGuid();
            _server.States.State = ServerStates.Started;   // past its licence check: the whole config needs it
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private ConfigProviderRequestSender Sender(string user, string password)
        {
            return new ConfigProviderRequestSender(_server.Url, TestServer.Credentials(user, password), 10000);
        }

        [Fact]
        public void Connect_SuperUser_GetsTheStorageAndTheWholeConfig()
        {
            var sender = Sender(TestServer.SuperUser, TestServer.SuperPassword);

            Assert.True(sender.GetStorageStatus().IsActive);
            Assert.Equal(_serverId, sender.GetStorageId());
            Assert.Equal(_server.Url, sender.GetStorageUrl(false));
            var config = sender.GetFullConfig();
            Assert.Equal("Test system", config.Name);
            Assert.Equal(_server.Config.RevId, sender.GetStorageConfigInfo().RevId);
        }

        [Fact]
        public void Connect_RefusalsBecomeTheProvidersExceptions()
        {
            Assert.Throws<ConfigProviderAuthException>(() => Sender(TestServer.SuperUser, "wrong").GetFullConfig());
            Assert.Throws<ConfigProviderNoRigthsToConfigureException>(() => Sender("operator", "op").GetFullConfig());
            Assert.Throws<ConfigProviderServConnException>(() => new ConfigProviderRequestSender("http://127.0.0.1:1/", TestServer.Credentials("a", "b"), 2000).GetStorageStatus());
        }

        [Fact]
        public void Save_FromTheStoredRevision_StoresANewRevision_AStaleCopyIsRefused()
        {
            var sender = Sender(TestServer.SuperUser, TestServer.SuperPassword);
            var config = sender.GetFullConfig();
            var stale = sender.GetFullConfig();
            config.Name = "Renamed";

            sender.SaveConfig(config);

            var stored = sender.GetFullConfig();
            Assert.Equal("Renamed", stored.Name);
            Assert.NotEqual(stale.RevId, stored.RevId);
            stale.Name = "Lost";
            var refusal = Assert.Throws<ConfigProviderException>(() => sender.SaveConfig(stale));
            Assert.Contains("changed since it was read", refusal.Message);
            Assert.Equal("Renamed", sender.GetFullConfig().Name);
        }

        [Fact]
        public void ServerNetworkAdapters_AreListedWithTheirAddresses()
        {
            var adapters = (List<NetworkAdapterInfo>)ServerRequestSender.Send(new GetNetworkAdaptersRequest(_server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword)));

            Assert.NotNull(adapters);
            Assert.All(adapters, a => Assert.NotNull(a.IpAddresses));
        }

        /// <summary>The server's kept configuration, in memory: the test server's own.</summary>
        private sealed class MemoryStorage : ISingleServerConfigReader, IServerConfigWriter
        {
            private readonly TestServer _server;
            private readonly Guid _serverId;

            public MemoryStorage(TestServer server, Guid serverId)
            {
                _server = server;
                _serverId = serverId;
            }

            public SingleServerConfig TryGetSingleServerConfig()
            {
                return new SingleServerConfig((CommonConfig)Gardalor.Util.SerializationHelper.Deserialize(Gardalor.Util.SerializationHelper.Serialize(_server.Config)));
            }

            public Guid TryGetServerId()
            {
                return _serverId;
            }

            public ServerSettings TryGetServerSettings()
            {
                return null;
            }

            public int GetServerPort()
            {
                return _server.Port;
            }

            public void SaveSingleServerConfig(SingleServerConfig singleServerConfig)
            {
                _server.Config = singleServerConfig.Config;
            }

            public void SaveServerSettings(ServerSettings serverSettings)
            {
            }

            public Guid GenerateServerId()
            {
                return _serverId;
            }

            public ServerSettings GenerateNewServerSettings()
            {
                return new ServerSettings();
            }
        }
    }
}
