using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Configurator.TabApplying
{
    static class MulticastHelper
    {
        /// <summary>
        /// Overwrites the configured intervals with the single allowed range before any addresses
        /// are given out.
        /// </summary>
        public static void SetChannelsMulticastGroups(CommonConfig config)
        {
            // В данный момент допустима только одна запись мультикаст-групп вида 224.2.2.1-224.2.250.250

            var groupsWithChannels = new List<string> { "224.2.2.1-224.2.250.250" };
            config.MulticastGroupIntervals = groupsWithChannels;
            var groupGenerator = new MulticastGroupGenerator(config.MulticastGroupIntervals);

            // Удаление старых групп устаревшего формата
            foreach (var channel in config.ChannelsConfig.SecChannels.Where(x => x.MulticastEnabled))
            {
                // Only channels with multicast on are visited. A free address inside the range is
                // kept and taken; an address outside it, or one already given, is replaced by a free one.
                if (groupGenerator.IsFreeInnerAddress(channel.MulticastGroup))
                {
                    groupGenerator.RemoveSelectedAddress(channel.MulticastGroup);
                }
                else if (groupGenerator.TryReserveFreeAddress(out var freeAddress))
                {
                    // установка мультикаст групп для каждого канала
                    channel.MulticastGroup = freeAddress;
                }
            }
        }
    }
}
