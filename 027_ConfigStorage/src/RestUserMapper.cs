/*
 * Maps config users to REST users and applies REST user edits back to the config. Reading shows
 * Active Directory entries by group name or full user name. Writing accepts only standard users,
 * creates a user when the Id is unknown, and otherwise patches only the fields the request
 * supplies.
 */
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.System;

internal class RestUserMapper
{
    public RestUser ToRestUser(User user)
    {
        return new RestUser
        {
            Id = user.Id,
            GroupId = user.Group.Id,
            Login = GetFullUserName(user),
            Comment = user.Comment,
            UserBlocked = user.IsBlocked,
            UserType = user.IsExternal ? RestUserType.ActiveDirectory : RestUserType.Standart
        };
    }

    public RestUserDescription ToRestUserDescription(User user)
    {
        return new RestUserDescription
        {
            Id = user.Id,
            GroupId = user.Group.Id,
            Login = GetFullUserName(user)
        };
    }

    public void ModifyConfig(CommonConfig config, RestUser restUser)
    {
        // This check runs before any lookup, so an Active Directory request changes nothing in the
        // config.
        if (restUser.UserType == RestUserType.ActiveDirectory)
        {
            throw new RestParsingException(string.Format("value of {0} ({1}) is incorrect, because it is impossible to add/modify Active Directory user using REST API.", "UserType", restUser.UserType));
        }

        var user = config.GetUserById(restUser.Id);
        var isNew = user == null;
        // A new user must name an existing group, while an existing user keeps its group when
        // GroupId is empty.
        if (user == null)
        {
            var group = config.GetGroupById(restUser.GroupId);
            if (group == null)
            {
                throw new RestParsingException(string.Format("value of {0} ({1}) is not found in config", "GroupId", restUser.GroupId));
            }
            user = new User { Group = group };
        }
        else if (restUser.GroupId != System.Guid.Empty)
        {
            var group = config.GetGroupById(restUser.GroupId);
            if (group == null)
            {
                throw new RestParsingException(string.Format("value of {0} ({1}) is not found in config", "GroupId", restUser.GroupId));
            }
            user.Group = group;
        }

        // An empty Id leaves the Id that the new User object was created with.
        if (restUser.Id != System.Guid.Empty)
        {
            user.Id = restUser.Id;
        }

        if (!string.IsNullOrEmpty(restUser.Login))
        {
            if (user.IsExternal)
            {
                throw new RestParsingException(string.Format("value of {0} ({1}) is incorrect, because it is impossible to modify login for ActiveDirectory user.", "Login", restUser.Login));
            }
            user.Name = restUser.Login;
        }
        // Checked after the login update, so an existing user with a name may omit Login, while a
        // new user without one fails here and is never added; an existing user's group or Id
        // changes made earlier stay in place.
        if (string.IsNullOrWhiteSpace(user.Name))
        {
            throw new RestParsingException(string.Format("value of {0} is required", "Login"));
        }
        if (isNew)
        {
            config.AddUser(user);
        }

        if (restUser.NewPassword != null)
        {
            // Null keeps the stored hash; otherwise surrounding whitespace is trimmed before
            // hashing, so " secret " and "secret" give the same hash.
            var newPasswordHash = MD5Helper.MD5HashWithCheckEmpty(restUser.NewPassword.Trim());
            user.PassHash = newPasswordHash;
        }

        if (restUser.Comment != null)
        {
            user.Comment = restUser.Comment;
        }
        if (restUser.UserBlocked != null)
        {
            user.IsBlocked = (bool)restUser.UserBlocked;
        }

        return;
    }

    private static string GetFullUserName(User user)
    {
        var adGroup = user as ActiveDirectoryGroup;
        if (adGroup != null)
        {
            return adGroup.GroupName;
        }
        var adUser = user as ActiveDirectoryUser;
        if (adUser != null)
        {
            return adUser.FullUserName;
        }
        return user.Name;
    }
}
