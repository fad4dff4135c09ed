/*
 * Moves a configuration to the Ultra edition and reshapes its permissions. NeedToUpdate checks the
 * edition, and Update rewrites the user groups before setting the edition. Users of each
 * configuring group except the administrators group move into that group, which is created with
 * root permissions if missing. Those emptied groups lose full configuration and new-camera access,
 * and non-configuring groups are forbidden every bound channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Localization.Strings.Configurator;

internal class
 ProductEditionUpgrade :

 IService,
  IConfigUpgrade
{
    public bool NeedToUpdate(CommonConfig config)
    {
        if (config == null)
            throw new ArgumentNullException(nameof (config));
        // Any edition other than Ultra needs the update, so a config already at Ultra is left
        // alone.
        return config.ProductEdition != ProductEditions.Ultra;
    }

    public void Update(CommonConfig config)
    {
        if (config == null)
            throw new ArgumentNullException(nameof (config));
        // If the group rewrite throws, the edition is never set, so the config still reports
        // needing an update.
        this.UpgradeUserGroups(config);
        config.ProductEdition = ProductEditions.Ultra;
    }

    private void UpgradeUserGroups(CommonConfig config)
    {
        UserGroup rootUserGroup = config.GetGroupByName(PermissionsEditor.AdminsGroupName);
        if (rootUserGroup == null)
        {
            rootUserGroup = ProductEditionUpgrade.CreateRootUserGroup();
            config.AddUserGroup(rootUserGroup);
        }
        // The administrators group is excluded by Id so its own users are not moved onto itself.
        foreach (UserGroup userGroup in config.UserGroups.Where<UserGroup>(group => group.CanConfigure && group.Id != rootUserGroup.Id))
        {
            // This query is lazy; it is evaluated while MoveUsersToGroup iterates it.
            IEnumerable<User> users = config.Users.Where<User>(user => object.Equals(user.Group, userGroup));
            ProductEditionUpgrade.MoveUsersToGroup(users, rootUserGroup);
            userGroup.FullConfigAccess = false;
            userGroup.CanAccessNewCamera = false;
        }
        // Each non-configuring group is forbidden every channel id present as a key in
        // ChannelsBindings.
        foreach (UserGroup group in config.UserGroups.Where<UserGroup>(group => !group.CanConfigure))
        {
            foreach (Guid id in config.ChannelsBindings.Keys)
                config.ForbidChannelToConfigure(id, group);
        }
    }

    private static void MoveUsersToGroup(IEnumerable<User> users, UserGroup rootUserGroup)
    {
        foreach (User user in users)
            user.Group = rootUserGroup;
    }

    private static UserGroup CreateRootUserGroup()
    {
        UserGroup rootUserGroup = new UserGroup();
        rootUserGroup.Name = PermissionsEditor.AdminsGroupName;
        rootUserGroup.GrantRootPermissions();
        return rootUserGroup;
    }
}
