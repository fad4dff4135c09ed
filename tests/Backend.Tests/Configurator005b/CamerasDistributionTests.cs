using System;
using System.Collections.Generic;
using System.Linq;
using Configurator.Common;
using Configurator.TabServers.MultiServerInfo;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005b
{
    /// <summary>The servers screen's automatic distribution of the cameras between the servers.</summary>
    public class CamerasDistributionTests
    {
        [Fact]
        public void The_cameras_are_spread_over_the_servers_within_their_licences()
        {
            var config = new CommonConfig();
            var a = new SecServer { Id = Guid.NewGuid(), Name = "A", LicParams = new LicParams { MaxCameras = 2 } };
            var b = new SecServer { Id = Guid.NewGuid(), Name = "B", LicParams = new LicParams { MaxCameras = 2 } };
            config.Servers.AddRange(new[] { a, b });
            var admins = new UserGroup { Id = Guid.NewGuid(), Name = "Admins", CanConfigure = true, FullConfigAccess = true };
            var admin = new User { Id = Guid.NewGuid(), Name = "admin", Group = admins };
            config.UserGroups.Add(admins);
            config.Users.Add(admin);
            // All four cameras on A, over its licence.
            for (var i = 0; i < 4; i++)
            {
                var channel = new SecChannel { Id = Guid.NewGuid(), Name = "Cam" + i };
                config.ChannelsConfig.SecChannels.Add(channel);
                config.ChannelsBindings[channel.Id] = new ChannelBindings();
                config.BindChannelToServer(channel.Id, a.Id);
            }
            var logic = new AutoCamerasDistributionLogic(config, new ChannelServerProvider(config, admin));

            List<string> errors;
            Assert.True(logic.TryAutoDistributeCamerasBetweenServers(out errors));
            Assert.Empty(errors);
            Assert.Equal(2, config.ChannelsBindings.Values.Count(x => x.ServerId == a.Id));
            Assert.Equal(2, config.ChannelsBindings.Values.Count(x => x.ServerId == b.Id));

            // More cameras than the servers' licences: reported, nothing is bound.
            config.ChannelsConfig.SecChannels.Add(new SecChannel { Id = Guid.NewGuid(), Name = "Cam4" });
            config.ChannelsBindings[config.ChannelsConfig.SecChannels.Last().Id] = new ChannelBindings();
            Assert.False(logic.TryAutoDistributeCamerasBetweenServers(out errors));
            Assert.NotEmpty(errors);
        }
    }
}
