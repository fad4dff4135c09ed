/*
 * Applies permission edits to several channels at once by creating a
 * PermissionsToOneChannelSettings for each channel id and forwarding each save to it. The
 * per-group grant queries always return null rather than a value, and user groups are listed
 * sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Configurator.TabPermissions
{
    class MultiPermissionsToOneChannelSettings : IPermissionsToOneChannelSettings
    {
        private readonly List<Guid> _channels;
        private readonly CommonConfig _config;

        public MultiPermissionsToOneChannelSettings(List<Guid> channels, CommonConfig config)
        {
            _channels = channels;
            _config = config;
        }

        public List<UserGroup> GetSortedUserGroups()
        {
            // OrderBy uses the default culture-sensitive string comparer and keeps groups with
            // equal names in their original order.
            return _config.UserGroups
                .OrderBy(g => g.Name)
                .ToList();
        }

        public bool? IsGrantedRtForGroup(UserGroup group)
        {
            return null;
        }

        public bool? IsGrantedArchiveForGroup(UserGroup group)
        {
            return null;
        }

        public bool? IsGrantedConfigureForGroup(UserGroup group)
        {
            return null;
        }

        public void SaveChanges(List<UserGroupItemVm> groups)
        {
            // Each channel gets its own settings object over the shared config, so the same group
            // list is saved once per channel; an empty channel list saves nothing.
            foreach (var channel in _channels)
            {
                var settingsForChannel = new PermissionsToOneChannelSettings(channel, _config);
                settingsForChannel.SaveChanges(groups);
            }
        }

        public void SaveChanges(UserGroupItemVm item)
        {
            foreach (var channel in _channels)
            {
                var settingsForChannel = new PermissionsToOneChannelSettings(channel, _config);
                settingsForChannel.SaveChanges(item);
            }
        }

        public int GetCountOfChannels()
        {
            return _channels.Count;
        }
    }
}
