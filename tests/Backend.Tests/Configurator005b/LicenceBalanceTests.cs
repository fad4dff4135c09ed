extern alias cfg005;

using System;
using System.Collections.Generic;
using System.Linq;
using cfg005::Configurator.TabApplying;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005b
{
    /// <summary>The apply screen's licence balance: unbound channels are spread over the servers within their licences.</summary>
    public class LicenceBalanceTests
    {
        private static SecServer Server(string name, int cameras, int ptz = 0, bool replication = false)
        {
            return new SecServer
            {
                Id = Guid.NewGuid(),
                Name = name,
                IsReplicationServer = replication,
                LicParams = new LicParams { MaxCameras = cameras, MaxPTZChannels = ptz }
            };
        }

        private static SecChannel AddUnboundChannel(CommonConfig config, bool ptz = false)
        {
            var channel = new SecChannel { Id = Guid.NewGuid(), IsPTZ = ptz };
            config.ChannelsConfig.SecChannels.Add(channel);
            config.ChannelsBindings[channel.Id] = new ChannelBindings();
            return channel;
        }

        [Fact]
        public void Channels_are_bound_so_that_each_module_stays_within_the_licence_of_its_server()
        {
            var config = new CommonConfig();
            var a = Server("A", cameras: 2, ptz: 0);
            var b = Server("B", cameras: 2, ptz: 1);
            var replica = Server("R", cameras: 10, ptz: 10, replication: true);
            config.Servers.AddRange(new[] { a, b, replica });
            // Spread evenly, the PTZ camera (first) would land on A, which has no PTZ licence.
            var ptz = AddUnboundChannel(config, ptz: true);
            var others = Enumerable.Range(0, 3).Select(i => AddUnboundChannel(config)).ToList();
            var errors = new List<string>();
            var binder = new LicChannelsToServersAutoBinder(config);
            binder.ErrorDetected += errors.Add;

            binder.BindChannelsToServersAutomatic();

            Assert.Empty(errors);
            Assert.Equal(b.Id, config.ChannelsBindings[ptz.Id].ServerId);
            Assert.Equal(b.Id, ptz.ServerId);
            Assert.Equal(2, config.ChannelsBindings.Values.Count(x => x.ServerId == a.Id));
            Assert.Equal(2, config.ChannelsBindings.Values.Count(x => x.ServerId == b.Id));
            Assert.DoesNotContain(config.ChannelsBindings.Values, x => x.ServerId == replica.Id);
        }

        [Fact]
        public void A_module_over_the_licence_of_the_whole_system_is_reported_and_nothing_is_bound()
        {
            var config = new CommonConfig();
            config.Servers.AddRange(new[] { Server("A", cameras: 2, ptz: 1), Server("B", cameras: 2, ptz: 0) });
            AddUnboundChannel(config, ptz: true);
            AddUnboundChannel(config);
            AddUnboundChannel(config, ptz: true);
            var errors = new List<string>();
            var binder = new LicChannelsToServersAutoBinder(config);
            binder.ErrorDetected += errors.Add;

            binder.BindChannelsToServersAutomatic();

            Assert.Single(errors);
            Assert.All(config.ChannelsBindings.Values, x => Assert.Equal(Guid.Empty, x.ServerId));
        }

        [Fact]
        public void More_unbound_channels_than_free_camera_licences_are_reported()
        {
            var config = new CommonConfig();
            var a = Server("A", cameras: 2);
            config.Servers.Add(a);
            var bound = new SecChannel { Id = Guid.NewGuid(), ServerId = a.Id };
            config.ChannelsConfig.SecChannels.Add(bound);
            config.ChannelsBindings[bound.Id] = new ChannelBindings { ServerId = a.Id };
            AddUnboundChannel(config);
            AddUnboundChannel(config);
            var errors = new List<string>();
            var binder = new LicChannelsToServersAutoBinder(config);
            binder.ErrorDetected += errors.Add;

            binder.CheckUnbindedChannels();
            binder.BindChannelsToServersAutomatic();

            Assert.Single(errors);
            Assert.Equal(1, config.ChannelsBindings.Values.Count(x => x.ServerId == a.Id));
        }

        [Fact]
        public void Reserve_servers_are_given_within_their_reserve_licences_and_never_the_channels_own_server()
        {
            var config = new CommonConfig();
            var a = Server("A", cameras: 4);
            var b = Server("B", cameras: 4);
            a.LicParams.MaxReservedChannels = 1;
            b.LicParams.MaxReservedChannels = 2;
            config.Servers.AddRange(new[] { a, b });
            var onA = Enumerable.Range(0, 3).Select(i => AddUnboundChannel(config)).ToList();
            var onB = AddUnboundChannel(config);
            onA.ForEach(c => config.BindChannelToServer(c.Id, a.Id));
            config.BindChannelToServer(onB.Id, b.Id);

            new LicChannelsToServersAutoBinder(config).BindChannelsToReservingServersAutomaticallyAsync().Wait();

            Assert.Equal(a.Id, config.ChannelsBindings[onB.Id].ReservedServerId);
            Assert.Equal(2, onA.Count(c => config.ChannelsBindings[c.Id].ReservedServerId == b.Id));
            Assert.Equal(1, onA.Count(c => config.ChannelsBindings[c.Id].ReservedServerId == Guid.Empty));
        }
    }
}
