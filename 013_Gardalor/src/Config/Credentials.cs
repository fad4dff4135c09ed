using System;

namespace Gardalor.Config
{
    /// <summary>The address of a server that a client connects to.</summary>
    public interface ConnectionCredentials
    {
        string ServerIp { get; }

        int ServerPort { get; }

        /// <summary>http://ip:port/</summary>
        string GetServerUrl();
    }

    /// <summary>The address of a server and the login a client connects to it with, in the forms its callers ask for.</summary>
    public interface IUserCredentials : ConnectionCredentials, Gardalor.ConfigProviding.StorageCredentials
    {
        AuthInfo AuthInfo { get; }

        int Port { get; }

        string ServerUrl { get; }

        string Password { get; }

        AuthInfo PasswordHashDecrypted { get; }

        AuthInfo GetAuthInfo();

        AuthInfo ToAuthInfo();

        AuthInfo ConvertToAuthInfo();

        AuthInfo GetUserAuthInfo();

        AuthInfo GetServerAuthInfo();

        string ToUri();

        IUserCredentials GetCopy();
    }

    /// <summary>
    /// A login to a server: its address (ServerIp, ServerPort) and the user's AuthInfo (the password as its hash),
    /// with what the configurator also keeps of the server (the storage's address, the machine of the main server).
    /// </summary>
    [Serializable]
    public class Credentials : IUserCredentials, Gardalor.ISessionCredentials
    {
        public const int DefaultPort = 8080;

        public Credentials()
        {
            ServerPort = DefaultPort;
            AuthInfo = new AuthInfo();
        }

        public Credentials(string serverIp, int serverPort, AuthInfo authInfo)
        {
            ServerIp = serverIp;
            ServerPort = serverPort;
            AuthInfo = authInfo;
        }

        /// <summary>A login to the server at ip:port: the user's name, the hash of the password and where the user is kept.</summary>
        public Credentials(string serverIp, int serverPort, string userName, string passwordHash, UserType userType)
            : this(serverIp, serverPort, new AuthInfo(userName, passwordHash) { UserType = userType })
        {
        }

        public string ServerIp { get; set; }

        public int ServerPort { get; set; }

        public AuthInfo AuthInfo { get; set; }

        /// <summary>The address of the system's config storage, once known.</summary>
        public string StorageUrl { get; set; }

        /// <summary>The machine of the main server (licence installation).</summary>
        public string MachineName
        {
            get { return ServerIp; }
        }

        public int MainSecServerPort
        {
            get { return ServerPort; }
        }

        public int Port
        {
            get { return ServerPort; }
        }

        public string ServerUrl
        {
            get { return GetServerUrl(); }
        }

        public string UserName
        {
            get { return AuthInfo == null ? null : AuthInfo.UserName; }
        }

        /// <summary>The password's hash, as AuthInfo keeps it.</summary>
        public string Password
        {
            get { return AuthInfo == null ? null : AuthInfo.Password; }
        }

        public AuthInfo PasswordHashDecrypted
        {
            get { return AuthInfo; }
        }

        public string GetServerUrl()
        {
            return "http://" + ServerIp + ":" + ServerPort + "/";
        }

        public string ToUri()
        {
            return GetServerUrl();
        }

        public AuthInfo GetAuthInfo()
        {
            return AuthInfo;
        }

        public AuthInfo ToAuthInfo()
        {
            return AuthInfo;
        }

        public AuthInfo ConvertToAuthInfo()
        {
            return AuthInfo;
        }

        public AuthInfo GetUserAuthInfo()
        {
            return AuthInfo;
        }

        public AuthInfo GetServerAuthInfo()
        {
            return AuthInfo;
        }

        public string GetPipeFullName()
        {
            return GetServerUrl();
        }

        public AuthInfo GetAuthenticationToken()
        {
            return AuthInfo;
        }

        /// <summary>The server's address (http://ip:port/) that requests go to.</summary>
        public string GetServerEndpoint()
        {
            return GetServerUrl();
        }

        /// <summary>A copy that a settings window points at one server without changing this login.</summary>
        public virtual Gardalor.ISessionCredentials CloneSessionCredentials()
        {
            return (Credentials)GetCopy();
        }

        public IUserCredentials GetCopy()
        {
            var authInfo = AuthInfo == null ? null : new AuthInfo(AuthInfo.UserName, AuthInfo.Password) { UserType = AuthInfo.UserType };
            return new Credentials(ServerIp, ServerPort, authInfo) { StorageUrl = StorageUrl };
        }
    }
}
