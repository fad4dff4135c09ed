using System;
using System.Collections.Generic;
using System.Linq;
using Configurator.TabApplying;
using Gardalor.ClientServer.Config;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005b
{
    /// <summary>The check that the apply screen runs before the configuration is pushed to the servers.</summary>
    public class ApplyCheckTests
    {
        private static CommonConfig ValidConfig(out SecServer server)
        {
            var config = new CommonConfig();
            server = new SecServer { Id = Guid.NewGuid(), Name = "A", Ip = "10.0.0.1", LicParams = new LicParams { MaxCameras = 2, MaxPTZChannels = 1 } };
            config.Servers.Add(server);
            var admins = new UserGroup { Id = Guid.NewGuid(), Name = "Admins", CanConfigure = true, FullConfigAccess = true };
            config.UserGroups.Add(admins);
            config.Users.Add(new User { Id = Guid.NewGuid(), Name = "admin", Group = admins });
            return config;
        }

        private static SecChannel AddChannel(CommonConfig config, SecServer server, string name, bool ptz = false)
        {
            var channel = new SecChannel { Id = Guid.NewGuid(), Name = name, IsPTZ = ptz };
            config.ChannelsConfig.SecChannels.Add(channel);
            config.ChannelsBindings[channel.Id] = new ChannelBindings();
            if (server != null)
                config.BindChannelToServer(channel.Id, server.Id);
            return channel;
        }

        private static List<NotificationItem> Check(CommonConfig config)
        {
            var found = new List<NotificationItem>();
            var binder = new LicChannelsToServersAutoBinder(config);
            binder.ErrorDetected += text => found.Add(new NotificationItem(NotificationType.Error, NotificationInitiatorType.Configurator, text));
            var checker = new LicenseErrorChecker(config, config.UserGroups.FirstOrDefault(), new DisabledFeaturesInfo(), binder);
            checker.SubscribeOnError(found.Add);
            checker.SubscribeOnWarnings(found.Add);
            checker.CheckErrorsAndWarnings();
            return found;
        }

        [Fact]
        public void A_configuration_within_its_licences_passes()
        {
            SecServer server;
            var config = ValidConfig(out server);
            AddChannel(config, server, "Gate", ptz: true);
            AddChannel(config, server, "Hall");

            Assert.Empty(Check(config));
        }

        [Fact]
        public void Channels_and_modules_over_a_servers_licence_are_errors()
        {
            SecServer server;
            var config = ValidConfig(out server);
            AddChannel(config, server, "Gate", ptz: true);
            AddChannel(config, server, "Yard", ptz: true);
            AddChannel(config, server, "Hall");

            var errors = Check(config).Where(n => n.Type == NotificationType.Error).ToList();

            // The over-used server also leaves fewer free licences than none, which the unbound check reports.
            Assert.Equal(3, errors.Count);
            Assert.Contains(errors, e => e.Description.Contains("ChannelsLimitsExceeded"));
            Assert.Contains(errors, e => e.Description.StartsWith("A: ") && e.Description.Contains("ChannelsCountLimit"));
            Assert.Contains(errors, e => e.Description.StartsWith("A: ") && e.Description.Contains("PtzModuleLicenceExceeded"));
        }

        [Fact]
        public void Channels_without_a_server_and_more_than_the_free_licences_are_errors()
        {
            SecServer server;
            var config = ValidConfig(out server);
            AddChannel(config, server, "Gate");
            AddChannel(config, null, "Hall");
            AddChannel(config, null, "Yard");

            var errors = Check(config).Select(n => n.Description).ToList();

            Assert.Equal(2, errors.Count(e => e.Contains("UnbindedChannelFound")));
            Assert.Contains(errors, e => e.Contains("ChannelsLimitsExceeded"));
        }

        [Fact]
        public void Users_groups_and_bindings_are_checked()
        {
            SecServer server;
            var config = ValidConfig(out server);
            config.UserGroups[0].CanConfigure = false;
            config.UserGroups.Add(new UserGroup { Id = Guid.NewGuid(), Name = "Bad/Name" });
            config.Users.Add(new User { Id = Guid.NewGuid(), Name = "admin", Group = config.UserGroups[0] });
            config.Users.Add(new User { Id = Guid.NewGuid(), Name = "nogroup" });
            var channel = AddChannel(config, server, "Gate");
            config.BindChannelToReservedServer(channel.Id, server.Id);
            config.Servers.Add(new SecServer { Id = Guid.NewGuid(), Name = "Replica", IsReplicationServer = true, LicParams = new LicParams() });

            var errors = Check(config).Select(n => n.Description).ToList();

            Assert.Contains(errors, e => e.Contains("IncorrectGroupName"));
            Assert.Contains(errors, e => e.Contains("UsersDuplicatesFound"));
            Assert.Contains(errors, e => e.Contains("UserWithoutGroupFound"));
            Assert.Contains(errors, e => e.Contains("NobodyCanChangeConfig"));
            Assert.Contains(errors, e => e.Contains("ChannelServersSettingsError"));
            Assert.Contains(errors, e => e.Contains("EmptyReplicationServer"));
        }
    }
}
