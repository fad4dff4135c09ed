using Gardalor.Config;

namespace Gardalor.GUI.Authentication
{
    /// <summary>
    /// The login that the client signed in with, kept for the client's own later requests to the system's servers
    /// (live video, archive, plug-in commands), so that they are not asked for again. It holds while the system's
    /// configuration knows the user; a blocked user, or one that the configuration no longer has, gets none.
    /// </summary>
    public static class CachedQuickLoginUserInfoRepository
    {
        private static readonly object Sync = new object();
        private static IAuthorizator _authorizator;
        private static IGeneralConfigParamsReader _generalConfigParamsReader;
        private static IUserCredentials _credentials;

        /// <summary>The readers of the system's configuration that the login is checked against.</summary>
        public static void SetDependencies(IAuthorizator authorizator, IGeneralConfigParamsReader generalConfigParamsReader)
        {
            lock (Sync)
            {
                _authorizator = authorizator;
                _generalConfigParamsReader = generalConfigParamsReader;
            }
        }

        /// <summary>The login of the user who signed in.</summary>
        public static void SetQuickLoginUserInfo(IUserCredentials credentials)
        {
            lock (Sync)
                _credentials = credentials;
        }

        /// <summary>The signed-in user's login, or null (not signed in, or the configuration refuses it).</summary>
        public static AuthInfo GetAuthInfo()
        {
            IUserCredentials credentials;
            IAuthorizator authorizator;
            IGeneralConfigParamsReader general;
            lock (Sync)
            {
                credentials = _credentials;
                authorizator = _authorizator;
                general = _generalConfigParamsReader;
            }
            if (credentials == null)
                return null;
            var authInfo = credentials.GetAuthInfo();
            if (authorizator != null && general != null && general.ConfigExists
                && (authorizator.IsUserBlocked(authInfo) || !(authorizator.AuthenticateSuperUser(authInfo) || authorizator.AuthenticateUser(authInfo))))
                return null;
            return authInfo;
        }

        /// <summary>The signed-in user of the configuration; null for the super user or when none holds.</summary>
        public static User GetUser()
        {
            var authInfo = GetAuthInfo();
            IAuthorizator authorizator;
            lock (Sync)
                authorizator = _authorizator;
            return authInfo == null || authorizator == null ? null : authorizator.TryGetAuthenticatedUser(authInfo);
        }
    }
}
