using Gardalor;

namespace ClientLib.ClientServer
{
    /// <summary>Checks the credentials of a request to the config storage against the storage's configuration.</summary>
    internal class AuthInfoChecker
    {
        private readonly IConfigSource _configSource;

        public AuthInfoChecker(IConfigSource configSource)
        {
            _configSource = configSource;
        }

        /// <summary>True for the super user or a user of the configuration; a refusal is logged with the request's description.</summary>
        public bool CheckAuthInfo(AuthInfo authInfo, string requestDescription)
        {
            if (authInfo != null && _configSource.GetConfig().IsCorrectAuthInfo(authInfo))
                return true;
            Log.AuthLog.LogInfo("Wrong credentials of " + (authInfo == null ? "(none)" : authInfo.UserName) + ": " + requestDescription);
            return false;
        }
    }
}
