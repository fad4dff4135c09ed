using Gardalor.Config;

namespace Gardalor
{
    /// <summary>The login to one server that a settings window works with: a copy of it may be pointed at another server.</summary>
    public interface ISessionCredentials : Gardalor.ConfigProviding.ServerCredentials
    {
        new string ServerIp { get; set; }

        new int ServerPort { get; set; }

        /// <summary>The server's address (http://ip:port/) that requests go to.</summary>
        string GetServerEndpoint();

        ISessionCredentials CloneSessionCredentials();
    }

    /// <summary>The login to a server of the system (its address, the user, the password's hash and the user's type).</summary>
    public class SysServerConnectInfos : Credentials, ISessionCredentials
    {
        public SysServerConnectInfos(string serverIp, int serverPort, string userName, string password, UserType userType)
            : base(serverIp, serverPort, new AuthInfo(userName, password) { UserType = userType })
        {
        }

        public override ISessionCredentials CloneSessionCredentials()
        {
            var authInfo = AuthInfo ?? new AuthInfo();
            return new SysServerConnectInfos(ServerIp, ServerPort, authInfo.UserName, authInfo.Password, authInfo.UserType) { StorageUrl = StorageUrl };
        }
    }
}
