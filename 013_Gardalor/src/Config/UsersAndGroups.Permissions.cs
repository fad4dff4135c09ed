using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Gardalor.Config
{
    /// <summary>What the configurator's user editor does with a user.</summary>
    public partial class User
    {
        /// <summary>Takes every value of the other user, its id too (the editor's copy and its restore).</summary>
        public void CopyWithId(User other)
        {
            PermissionsCopier.CopyProperties(other, this, new string[0]);
        }

        /// <summary>Sets the user's password: the config keeps its hash.</summary>
        public void ApplyPassword(string password)
        {
            PassHash = MD5Helper.MD5HashWithCheckEmpty(password ?? string.Empty);
        }
    }

    /// <summary>What the configurator's group editor does with a group's rights.</summary>
    public partial class UserGroup
    {
        /// <summary>Takes all the rights of the other group (all but its id and name).</summary>
        public void CopyRigthsFromGroup(UserGroup other)
        {
            PermissionsCopier.CopyProperties(other, this, new[] { nameof(Id), nameof(Name) });
        }

        /// <summary>The group may use the analytics module again.</summary>
        public void AllowAnalitic(Guid moduleId)
        {
            ForbiddenAnaliticModules.RemoveAll(id => id == moduleId);
        }
    }

    public partial class CommonConfig
    {
        public bool UserGroupHasUsers(UserGroup group)
        {
            return group != null && Users.Any(u => u.Group != null && u.Group.Id == group.Id);
        }
    }

    internal static class PermissionsCopier
    {
        /// <summary>Copies the public read-write properties (lists of ids as new lists).</summary>
        public static void CopyProperties<T>(T source, T target, string[] except)
        {
            foreach (var property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 || except.Contains(property.Name))
                    continue;
                var value = property.GetValue(source);
                var ids = value as List<Guid>;
                property.SetValue(target, ids != null ? new List<Guid>(ids) : value);
            }
        }
    }
}
