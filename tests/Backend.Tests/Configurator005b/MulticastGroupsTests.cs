using System;
using System.Linq;
using Configurator.TabApplying;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005b
{
    /// <summary>The multicast groups that the apply screen gives the channels before the configuration is pushed.</summary>
    public class MulticastGroupsTests
    {
        [Fact]
        public void Channels_with_multicast_get_distinct_groups_of_the_allowed_range()
        {
            var config = new CommonConfig { MulticastGroupIntervals = { "239.0.0.1-239.0.0.9" } };
            Func<string, bool, SecChannel> add = (group, enabled) =>
            {
                var channel = new SecChannel { Id = Guid.NewGuid(), MulticastEnabled = enabled, MulticastGroup = group };
                config.ChannelsConfig.SecChannels.Add(channel);
                return channel;
            };
            var a = add("224.2.2.7", true);
            var b = add("224.2.2.7", true);        // the same group twice
            var c = add("224.2.2.9", true);
            var outside = add("225.1.1.1", true);  // a group of an older range
            var off = add("224.2.2.7", false);

            MulticastHelper.SetChannelsMulticastGroups(config);

            Assert.Equal(new[] { "224.2.2.1-224.2.250.250" }, config.MulticastGroupIntervals);
            var given = new[] { a, b, c, outside }.Select(ch => ch.MulticastGroup).ToList();
            Assert.Equal(4, given.Distinct().Count());
            var generator = new MulticastGroupGenerator(config.MulticastGroupIntervals);
            Assert.All(given, g => Assert.True(generator.IsInnerAddress(g)));
            Assert.Equal("224.2.2.9", c.MulticastGroup);
            Assert.Equal("224.2.2.7", off.MulticastGroup);
        }
    }
}
