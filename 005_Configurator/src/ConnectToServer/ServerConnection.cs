using System;
using System.Net;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.GUI.Authentication;
using Configurator.Common;

namespace Configurator.ConnectToServer
{
    /// <summary>How the check of a server before connecting to it ended.</summary>
    internal enum ServerConnectionStatus
    {
        Success,
        ServerConnectionError,
        BlockedServer,
        WrongUserNameOrPassword,
        IncorrectLicence,
        DifferentProductTypes,
        ConfigurationWrongVersion
    }

    /// <summary>How the connection to the system's config storage ended.</summary>
    internal enum StorageConnectionStatus
    {
        Success,
        StorageIsLost,
        WrongUserOrPassword,
        NoAccessToConfigure,
        UserIsBlocked,
        EhkIsCorrupted,
        StorageIncorrectLicence,
        Unknown
    }

    /// <summary>The requests that connecting to a server and its config storage takes (blocking).</summary>
    internal interface IServerConnector
    {
        /// <summary>The server's information; protocol and product type of the server come out.</summary>
        ServerInfoEx TryGetServerInfo(Credentials credentials, out string serverProtocolVersion, out string productType);

        /// <summary>Whether the server refuses the login.</summary>
        bool IsAuthInfoNonCorrect(Credentials credentials);

        StorageStatus GetStorageStatus(Credentials credentials);

        Guid GetStorageId(Credentials credentials);

        string GetStorageUrl(Credentials credentials);

        CommonConfig GetFullConfig(Credentials credentials);
    }

    /// <summary>Connecting to a server and to its config storage off the calling thread.</summary>
    internal interface IAsyncServerConnector
    {
        Task<StorageConnectionParams> TryConnectToStorageAsync(Credentials credentials);

        Task<ServerConnectionParams> GetServerConnectionParamsAsync(Credentials credentials, ProductTypeInfo productTypeInfo, ProductTypeComparer productTypeComparer);
    }

    /// <summary>The login window of the configurator and the remembering of the last login.</summary>
    internal interface IAuthentificationGetter
    {
        /// <summary>The login that the user gives (currentCredentials filled in), or null when the user cancels.</summary>
        Credentials TryGetCredentials(Credentials currentCredentials, AuthHistoryController authHistoryController);

        void SaveLastCredentials(AuthHistoryController authHistoryController);
    }

    /// <summary>What the configurator offers when the server or its storage cannot be used as they are.</summary>
    internal interface IServerAndStorageProblemsResolver
    {
        Task<bool> TryUnblockServerAsync(Credentials credentials);

        bool TryFixStorageIsLostProblem(Credentials credentials, StorageStatus storageStatus, Guid serverId,
            AuthHistoryController authHistoryController, IUserInteractiveService userInteractiveService);

        bool TryFixStorageWithoutLicenceProblem(Credentials credentials, StorageStatus storageStatus,
            AuthHistoryController authHistoryController, IUserInteractiveService userInteractiveService);

        void TryUpdateServers(Credentials credentials, StorageConnectionParams storageConnectionParams);

        LicenseInstall.LicenseInstallationStatus TryInstallLicense(Credentials credentials, IUserInteractiveService userInteractiveService);
    }

    /// <summary>
    /// The configurator's requests for connecting: the server's information (ServerInfoRequest), the login check
    /// (ServerSettingsRequest, which only a known login gets through) and the config provider's requests to the
    /// server (storage status, id and address, the whole config).
    /// </summary>
    internal class ServerConnector : IServerConnector
    {
        public const int TimeoutMs = 30000;

        public ServerInfoEx TryGetServerInfo(Credentials credentials, out string serverProtocolVersion, out string productType)
        {
            ServerInfoEx serverInfo;
            try
            {
                serverInfo = ServerRequestSender.Send(new ServerInfoRequest(credentials.GetServerUrl()), TimeoutMs) as ServerInfoEx;
            }
            catch (WebException e)
            {
                throw new ServerConnectionException(e.Message, e);
            }
            serverProtocolVersion = serverInfo == null ? null : serverInfo.ConfigurationProtocolVersion;
            productType = string.IsNullOrEmpty(serverProtocolVersion) ? null : serverProtocolVersion.Split('-')[0];
            return serverInfo;
        }

        public bool IsAuthInfoNonCorrect(Credentials credentials)
        {
            try
            {
                ServerRequestSender.Send(new ServerSettingsRequest(credentials.GetServerUrl(), credentials.AuthInfo), TimeoutMs);
                return false;
            }
            catch (ServerNotAuthentificatedException)
            {
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public StorageStatus GetStorageStatus(Credentials credentials)
        {
            return Sender(credentials).GetStorageStatus();
        }

        public Guid GetStorageId(Credentials credentials)
        {
            return Sender(credentials).GetStorageId();
        }

        public string GetStorageUrl(Credentials credentials)
        {
            return Sender(credentials).GetStorageUrl(false);
        }

        public CommonConfig GetFullConfig(Credentials credentials)
        {
            return Sender(credentials).GetFullConfig();
        }

        private static ConfigProviderRequestSender Sender(Credentials credentials)
        {
            return new ConfigProviderRequestSender(credentials.GetServerUrl(), credentials.AuthInfo);
        }
    }
}
