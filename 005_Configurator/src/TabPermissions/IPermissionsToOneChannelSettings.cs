/*
 * Permissions of user groups to a channel: three nullable grants per group, saving of one item or
 * a list, plus a channel count.
 */
using System.Collections.Generic;
using Gardalor.Config;

namespace Configurator.TabPermissions
{
    internal interface IPermissionsToOneChannelSettings
    {
        List<UserGroup> GetSortedUserGroups();
        bool? IsGrantedRtForGroup(UserGroup group);
        bool? IsGrantedArchiveForGroup(UserGroup group);
        bool? IsGrantedConfigureForGroup(UserGroup group);
        
        void SaveChanges(List<UserGroupItemVm> groups);
        void SaveChanges(UserGroupItemVm item);

        int GetCountOfChannels();
    }
}
