using Gardalor;
using Gardalor.Config;

namespace LtvGorizontSDK
{
    /// <summary>A login to a server as the plug-ins' settings windows make it: the server's address, the user and its password hash.</summary>
    public class ServerLogin : Credentials
    {
        public ServerLogin(string serverIp, int serverPort, string userName, string passwordHash, UserType userType)
            : base(serverIp, serverPort, new AuthInfo(userName, passwordHash) { UserType = userType })
        {
        }
    }

    /// <summary>The user who signed in to the client program.</summary>
    public static class LoginUser
    {
        /// <summary>The signed-in user as the configuration holds it, or null.</summary>
        public static User CurrentUser
        {
            get { return Gardalor.GUI.Authentication.CachedQuickLoginUserInfoRepository.GetUser(); }
        }
    }
}
