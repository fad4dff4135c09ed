using System;

namespace Gardalor.Config
{
    /// <summary>Checks credentials against the configuration's users and super user.</summary>
    public interface IAuthenticator
    {
        /// <summary>True when the credentials name a user of the configuration with its password.</summary>
        bool AuthenticateUser(AuthInfo authInfo);

        /// <summary>True when the credentials are the configuration's super user and password.</summary>
        bool AuthenticateSuperUser(AuthInfo authInfo);

        /// <summary>True when the user that the credentials name is blocked.</summary>
        bool IsUserBlocked(AuthInfo authInfo);
    }

    /// <summary>Finds the user behind credentials and what the user's group may do with each channel.</summary>
    public interface IAuthorizator : IAuthenticator
    {
        /// <summary>The user that the credentials name, or null when they are wrong or the user is blocked.</summary>
        User TryGetAuthenticatedUser(AuthInfo authInfo);

        User FindUserInConfig(AuthInfo authInfo);

        /// <summary>True for the super user and the users whose group may change the configuration.</summary>
        bool CanConfigure(AuthInfo authInfo);

        bool IsGrantedRtForUser(AuthInfo authInfo, Guid channelId);

        bool IsGrantedRtForUser(User user, Guid channelId);

        bool IsGrantedArchiveForUser(AuthInfo authInfo, Guid channelId);

        bool IsGrantedArchiveForUser(User user, Guid channelId);

        bool IsGrantedRtForGroup(UserGroup userGroup, Guid channelId);

        bool IsGrantedArchiveForGroup(UserGroup userGroup, Guid channelId);
    }
}
