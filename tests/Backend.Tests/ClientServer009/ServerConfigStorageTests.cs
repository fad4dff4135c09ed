using System;
using System.IO;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    public class ServerConfigStorageTests : IDisposable
    {
        private readonly string _directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");

        public ServerConfigStorageTests()
        {
            if (Directory.Exists(_directory))
                Directory.Delete(_directory, true);
        }

        public void Dispose()
        {
            if (Directory.Exists(_directory))
                Directory.Delete(_directory, true);
        }

        [Fact]
        public void ServerKeepsItsIdConfigurationAndSettings()
        {
            var storage = new ServerConfigStorage();
            Assert.Null(storage.TryGetSingleServerConfig());
            Assert.Equal(8080, storage.GetServerPort());

            var id = storage.GenerateServerId();
            var config = new CommonConfig { Name = "Site" };
            config.Servers.Add(new SecServer { Id = id, Name = "Main", Port = 8200 });
            storage.SaveSingleServerConfig(new SingleServerConfig(config));
            var settings = storage.GenerateNewServerSettings();

            var reread = new ServerConfigStorage();
            Assert.Equal(id, reread.TryGetServerId());
            Assert.Equal("Site", reread.TryGetSingleServerConfig().Config.Name);
            Assert.Equal(8200, reread.GetServerPort());
            Assert.True(reread.TryGetServerSettings().GatewaySettings.IsMobilePushEnabled);
            Assert.Equal(settings.ServerPort, reread.GetCachedServerSettings().ServerPort);
            Assert.Equal("Site", new SingleServerCommonConfigReader(reread).GetCommonConfig().Name);
        }

        [Fact]
        public void DamagedConfigurationFileFallsBackToThePreviousVersion()
        {
            var storage = new ServerConfigStorage();
            storage.SaveSingleServerConfig(new SingleServerConfig(new CommonConfig { Name = "First" }));
            storage.SaveSingleServerConfig(new SingleServerConfig(new CommonConfig { Name = "Second" }));
            File.WriteAllText(Path.Combine(_directory, "CommonConfig.cfg"), "damaged");

            Assert.Equal("First", storage.TryGetSingleServerConfig().Config.Name);
        }
    }
}
