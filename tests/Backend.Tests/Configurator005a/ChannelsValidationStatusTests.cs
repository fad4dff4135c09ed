using System;
using Configurator.Common;
using Configurator.MainMenu;
using Gardalor.Config;
using GUISDK;
using Xunit;
using ConnectionTab = Localization.Strings.Configurator.ConnectionTab;

namespace Backend.Tests.Configurator005a
{
    /// <summary>
    /// The camera tree's state of each channel (ChannelsTestingStatusStorage): once the config is in, each channel is
    /// validated (address, model, its server and the server licence's camera count).
    /// </summary>
    public class ChannelsValidationStatusTests
    {
        [Fact]
        public void InitAllStatuses_ChannelsPastTheServersLicenceAreErrorsUntilTheLicenceHoldsThem()
        {
            var config = new CommonConfig();
            var server = new SecServer { Id = Guid.NewGuid(), Name = "A", Ip = "127.0.0.1", LicParams = new LicParams { MaxCameras = 1 } };
            config.Servers.Add(server);
            var admins = new UserGroup { Id = Guid.NewGuid(), Name = "Admins", CanConfigure = true, CanConfigureServers = true, FullConfigAccess = true };
            config.UserGroups.Add(admins);
            var admin = new User { Id = Guid.NewGuid(), Name = "admin", Group = admins };
            config.Users.Add(admin);
            var first = AddChannel(config, server);
            var second = AddChannel(config, server);

            var storage = new ChannelsTestingStatusStorage(config, new ChannelServerProvider(config, admin));
            storage.InitAllStatusesAsync().Wait();

            var result = storage.GetChannelValidationResult(second.Id);
            Assert.Equal(ValidationStatus.Error, result.Status);
            Assert.Contains(ConnectionTab.LicenceCountExceeded, result.ErrorMessage);

            server.LicParams.MaxCameras = 2;
            storage.UpdateChannelValidationStatus(first.Id);
            Assert.NotEqual(ValidationStatus.Error, storage.GetChannelValidationResult(first.Id).Status);

            first.Ip = string.Empty;
            storage.UpdateChannelValidationStatus(first.Id);
            Assert.Equal(ValidationStatus.Error, storage.GetChannelValidationResult(first.Id).Status);
        }

        private static SecChannel AddChannel(CommonConfig config, SecServer server)
        {
            var channel = new SecChannel { Id = Guid.NewGuid(), Name = "cam", Ip = "127.0.0.1", DevTypeId = Guid.NewGuid(), AnalyzeTemp = 5, ArcRecTemp = 12 };
            config.ChannelsConfig.SecChannels.Add(channel);
            config.ChannelsBindings[channel.Id] = new ChannelBindings();
            config.BindChannelToServer(channel.Id, server.Id);
            return channel;
        }
    }
}
