/*
 * Reports channels whose server binding differs between the initial and current CommonConfig, as
 * Changed entries in the Bindings category at the General stage. A channel is compared only when
 * its Id is a key in both ChannelsBindings dictionaries and both bindings are non-null, so
 * bindings that appear or disappear produce no entry. Two bindings count as equal when ServerId,
 * ReplicationServerId and ReservedServerId all match.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Configurator.MainMenu.SettingsChange
{
    class BindingModificationsProvider : IModificationsProvider
    {
        CommonConfig _initialConfig;
        CommonConfig _currentConfig;

        public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
        {
            _currentConfig = currentConfig;
            _initialConfig = initialConfig;

            return GetChangedModifications();
        }

        List<ModificationInfo> GetChangedModifications()
        {
            var initialBindings = _initialConfig.ChannelsBindings;
            var currentBindings = _currentConfig.ChannelsBindings;

            var modifiedChannelIds = new List<ModificationInfo>();

            // Walking the initial dictionary means a channel bound only in the current config is
            // never visited.
            foreach (var initialChannelBinding in initialBindings)
            {
                var channelId = initialChannelBinding.Key;
                if (currentBindings.ContainsKey(channelId))
                {
                    var currentChannelBinding = currentBindings[channelId];

                    // A null binding on either side is skipped rather than counted as a change.
                    if (currentChannelBinding != null 
                        && initialChannelBinding.Value != null 
                        && !AreBindingChannelToServersEqual(currentChannelBinding, initialChannelBinding.Value))
                    {
                        var modificationInfo = GetModificationInfo(channelId);
                        modifiedChannelIds.Add(modificationInfo);
                    }
                }
            }

            return modifiedChannelIds;
        }

        /// <summary>
        /// Example: equal ServerId and ReplicationServerId but a different ReservedServerId gives
        /// false, so the channel is reported.
        /// </summary>
        bool AreBindingChannelToServersEqual(ChannelBindings currentBinding, ChannelBindings initialBinding)
        {
            var isPrimaryServerIdTheSame = currentBinding.ServerId == initialBinding.ServerId;
            var isReplicationServerIdTheSame = currentBinding.ReplicationServerId == initialBinding.ReplicationServerId;
            var isReservedServerIdTheSam = currentBinding.ReservedServerId == initialBinding.ReservedServerId;
            return isPrimaryServerIdTheSame && isReplicationServerIdTheSame && isReservedServerIdTheSam;
        }

        ModificationInfo GetModificationInfo(Guid channelId)
        {
            // The channel name comes from the current config's channel list, looked up by the
            // binding's key.
            var channel = _currentConfig.ChannelsConfig.GetChannel(channelId);
            var info = new ModificationInfo(
                SettingsCategory.Bindings, ConfigStages.General, ModificationType.Changed, channelId, channel.Name);
            return info;
        }
    }
}
