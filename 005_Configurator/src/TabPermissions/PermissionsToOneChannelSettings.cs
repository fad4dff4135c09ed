/*
 * Reads and writes the rights that user groups hold on one channel, kept in a shared CommonConfig.
 * The channel id is fixed at construction and passed to the config with every query and write.
 * SaveChanges copies a row's tri-state rights back to the config, where null means leave that
 * right as it is. After writing, a group marked IsOnePermission loses that mark once its real-time
 * and archive grants differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Configurator.TabPermissions
{
    internal class PermissionsToOneChannelSettings : IPermissionsToOneChannelSettings
    {
        private readonly Guid _channelId;

        private readonly CommonConfig _config;

        public PermissionsToOneChannelSettings(Guid channelId, CommonConfig config)
        {
            _channelId = channelId;
            _config = config;
        }

        public List<UserGroup> GetSortedUserGroups()
        {
            // Sorted by group name into a new list on every call.
            return _config.UserGroups.OrderBy(g => g.Name).ToList();
        }

        public bool? IsGrantedRtForGroup(UserGroup group)
        {
            return _config.IsGrantedRtForGroup(group, _channelId);
        }

        public bool? IsGrantedArchiveForGroup(UserGroup group)
        {
            return _config.IsGrantedArchiveForGroup(group, _channelId);
        }

        public bool? IsGrantedConfigureForGroup(UserGroup group)
        {
            // Operator groups are always reported as not granted configure, whatever the config
            // holds for them.
            if (group.IsOperator)
                return false;

            return _config.IsGrantedConfigureForGroup(group, _channelId);
        }

        public void SaveChanges(UserGroupItemVm item)
        {
            // The row is matched to its config group by Id; a row whose Id is not found, such as a
            // header with Guid.Empty, changes nothing.
            var userGroup = _config.UserGroups.FirstOrDefault(a => a.Id == item.Id);
            if (userGroup == null)
                return;

            // Each right is written only when it has a value; a null (mixed) right keeps the
            // config's current setting.
            if (item.RealTimeRightIsActive.HasValue)
            {
                if (item.RealTimeRightIsActive.Value)
                    _config.AllowRTchannel(_channelId, userGroup);
                else
                    _config.ForbidRTchannel(_channelId, userGroup);
            }

            if (item.ArchiveRightIsActive.HasValue)
            {
                if (item.ArchiveRightIsActive.Value)
                    _config.AllowArchiveChannel(_channelId, userGroup);
                else
                    _config.ForbidArchiveChannel(_channelId, userGroup);
            }

            if (item.ConfigureRightIsActive.HasValue)
            {
                if (item.ConfigureRightIsActive.Value)
                    _config.AllowChannelToConfigure(_channelId, userGroup);
                else
                    _config.ForbidChannelToConfigure(_channelId, userGroup);
            }

            // The grants are read back after the writes; for example, real time allowed and
            // archive forbidden makes the two values differ, so IsOnePermission is cleared.
            if (userGroup.IsOnePermission)
            {
                var groupIsAllowedRt = _config.IsGrantedRtForGroup(userGroup, _channelId);
                var groupIsAllowedArchive = _config.IsGrantedArchiveForGroup(userGroup, _channelId);
                if (groupIsAllowedRt != groupIsAllowedArchive)
                    userGroup.IsOnePermission = false;
            }
        }

        /// <summary>
        /// Repeats the single-row steps for each entry; rows with no matching group are skipped and
        /// the rest are still written.
        /// </summary>
        public void SaveChanges(List<UserGroupItemVm> groups)
        {
            foreach (var userGroupItemVm in groups)
            {
                var userGroup = _config.UserGroups.FirstOrDefault(a => a.Id == userGroupItemVm.Id);
                if (userGroup != null)
                {
                    if (userGroupItemVm.RealTimeRightIsActive.HasValue)
                    {
                        if (userGroupItemVm.RealTimeRightIsActive.Value)
                            _config.AllowRTchannel(_channelId, userGroup);
                        else
                            _config.ForbidRTchannel(_channelId, userGroup);
                    }

                    if (userGroupItemVm.ArchiveRightIsActive.HasValue)
                    {
                        if (userGroupItemVm.ArchiveRightIsActive.Value)
                            _config.AllowArchiveChannel(_channelId, userGroup);
                        else
                            _config.ForbidArchiveChannel(_channelId, userGroup);
                    }

                    if (userGroupItemVm.ConfigureRightIsActive.HasValue)
                    {
                        if (userGroupItemVm.ConfigureRightIsActive.Value)
                            _config.AllowChannelToConfigure(_channelId, userGroup);
                        else
                            _config.ForbidChannelToConfigure(_channelId, userGroup);
                    }

                    if (userGroup.IsOnePermission)
                    {
                        var groupIsAllowedRt = _config.IsGrantedRtForGroup(userGroup, _channelId);
                        var groupIsAllowedArchive = _config.IsGrantedArchiveForGroup(userGroup, _channelId);
                        if (groupIsAllowedRt != groupIsAllowedArchive)
                            userGroup.IsOnePermission = false;
                    }
                }
            }
        }

        /// <summary>
        /// Always throws NotSupportedException; callers holding this one-channel implementation
        /// must not ask for a channel count.
        /// </summary>
        public int GetCountOfChannels()
        {
            throw new NotSupportedException();
        }
    }
}
