using System;
using System.Linq;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Bot022
{
    /// <summary>The system's config as the messenger bot service is told it (022's CommonConfigExtensions).</summary>
    public class MessengerConfigTests
    {
        [Fact]
        public void The_config_is_flattened_with_each_groups_forbidden_cameras()
        {
            var admins = new UserGroup { Id = Guid.NewGuid(), Name = "Admins", CanPTZ = true, CanAccessPlans = true };
            var guards = new UserGroup { Id = Guid.NewGuid(), Name = "Guards" };
            guards.ForbiddenPlans.Add(Guid.NewGuid());
            var config = new CommonConfig();
            var server = new SecServer { Id = Guid.NewGuid(), Name = "Main", Ip = "10.0.0.5", Port = 8080 };
            config.Servers.Add(server);
            config.UserGroups.Add(admins);
            config.UserGroups.Add(guards);
            config.Users.Add(new User { Id = Guid.NewGuid(), Name = "ivan", Group = guards, IsBlocked = true });

            var hall = new SecChannel { Id = Guid.NewGuid(), Name = "Hall", IsPTZ = true, ArchiveEnabled = true };
            var vault = new SecChannel { Id = Guid.NewGuid(), Name = "Vault" };
            foreach (var channel in new[] { hall, vault })
            {
                config.ChannelsConfig.SecChannels.Add(channel);
                config.ChannelsBindings[channel.Id] = new ChannelBindings();
                config.BindChannelToServer(channel.Id, server.Id);
            }
            config.ForbidRTchannel(vault.Id, guards);
            config.ForbidArchiveChannel(vault.Id, guards);
            config.ForbidArchiveChannel(hall.Id, guards);

            var result = config.ConvertToMessengerConfig();

            Assert.Equal("10.0.0.5:8080", result.Servers.Single().Url);
            Assert.Equal(Gardalor.ProductApi.ProductType + "-" + Gardalor.ProductApi.ConfigurationProtocolVersionNumber, result.ProductType);
            var channels = result.Channels.ToList();
            Assert.Equal(new[] { "Hall", "Vault" }, channels.Select(c => c.Name));
            Assert.All(channels, c => Assert.Equal(server.Id, c.AttachedToServer));
            Assert.True(channels[0].IsPtzOn && channels[0].IsArchivingEnabled);
            Assert.False(channels[1].IsPtzOn);

            var user = result.Users.Single();
            Assert.Equal(guards.Id, user.UserGroup);
            Assert.True(user.IsBlocked);

            var groups = result.UserGroups.ToDictionary(g => g.Name);
            Assert.Empty(groups["Admins"].ForbiddenRealtimeChannels);
            Assert.Empty(groups["Admins"].ForbiddenArchiveChannels);
            Assert.True(groups["Admins"].CanPtz && groups["Admins"].CanAccessPlans);
            Assert.Equal(new[] { vault.Id }, groups["Guards"].ForbiddenRealtimeChannels);
            Assert.Equal(new[] { hall.Id, vault.Id }, groups["Guards"].ForbiddenArchiveChannels);
            Assert.Equal(guards.ForbiddenPlans, groups["Guards"].ForbiddenPlans);

            // The lists are read from the config when they are enumerated.
            config.AllowRTchannel(vault.Id, guards);
            Assert.Empty(result.UserGroups.Single(g => g.Name == "Guards").ForbiddenRealtimeChannels);
        }

        [Fact]
        public void The_bot_service_s_url_is_the_data_folder_s_BotUrl_file_else_the_default()
        {
            var file = System.IO.Path.Combine(AppPaths.DataFolder, "BotUrl");
            Assert.Equal("https://botservice.example/", new BotServiceUrlProvider().BotUrl);
            System.IO.Directory.CreateDirectory(AppPaths.DataFolder);
            System.IO.File.WriteAllText(file, "https://bot.test/");
            try
            {
                Assert.Equal("https://bot.test/", new BotServiceUrlProvider().BotUrl);
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }
    }
}
