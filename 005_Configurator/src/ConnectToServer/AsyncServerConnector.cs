/*
 * Wraps a blocking IServerConnector behind two async methods, each of which runs its synchronous
 * counterpart on a LongRunning task and returns its result. The storage path first asks for the
 * storage status and id, then for the full config, and turns the outcome, including the handled
 * ConfigProviderException kinds, into a StorageConnectionParams with a status. The server path
 * fetches server info and runs a fixed chain of checks: reachability, blocked state, credentials,
 * product type and configuration protocol version. It returns the first failure as a
 * ServerConnectionParams, or Success. The injected connector is the only shared state, and it is
 * called from the worker thread.
 */
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Configurator.Common;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.ConnectToServer
{
    /// <inheritdoc />
    internal class AsyncServerConnector : IAsyncServerConnector
    {
        #region Fields

        private readonly IServerConnector _serverConnector;

        #endregion

        #region .ctor

        /// <summary>
        /// Соединение с сервером
        /// </summary>
        /// <param name="serverConnector"></param>
        public AsyncServerConnector(IServerConnector serverConnector)
        {
            _serverConnector = serverConnector;
        }

        #endregion

        #region IAsyncServerConnector impementation

        /// <inheritdoc />
        public async Task<StorageConnectionParams> TryConnectToStorageAsync(Credentials credentials)
        {
            // LongRunning hints the scheduler to give the blocking connector calls their own
            // thread rather than a thread-pool worker. Any exception the sync method does not
            // catch is rethrown here by await.
            var result =
                await Task.Factory.StartNew(() => TryConnectToStorage(credentials), TaskCreationOptions.LongRunning);
            return result;
        }

        /// <inheritdoc />
        public async Task<ServerConnectionParams> GetServerConnectionParamsAsync(
            Credentials credentials,
            ProductTypeInfo productTypeInfo,
            ProductTypeComparer productTypeComparer)
        {
            var result = await
                Task.Factory.StartNew(
                    () => GetServerConnectionParams(credentials, productTypeInfo, productTypeComparer),
                    TaskCreationOptions.LongRunning);
            return result;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Returns StorageIsLost early when the storage is not active or its URL is wrong, without
        /// requesting the config. On success ehk holds the full config and currentStorageId the id.
        /// Most failures map to a status with an empty id, but corrupted storage and licence
        /// failures keep the id.
        /// </summary>
        private StorageConnectionParams TryConnectToStorage(Credentials credentials)
        {
            CommonConfig ehk = null;
            StorageStatus storageStatus;
            // Stays Guid.Empty unless GetStorageId succeeds, so it is empty whenever the status
            // request failed.
            var currentStorageId = System.Guid.Empty;

            try
            {
                storageStatus = _serverConnector.GetStorageStatus(credentials);

                currentStorageId = _serverConnector.GetStorageId(credentials);
            }
            catch (ConfigProviderException ex)
            {
                ex.WriteRtLog("Непредвиденная ошибка при получении статуса хранилица");

                // The status falls back to NonActive if either call throws, even when
                // GetStorageStatus succeeded and only GetStorageId failed. The id then stays
                // empty.
                storageStatus = StorageStatus.NonActive;
            }

            // A lost storage ends the attempt here, with a null config and an empty id, before
            // authentication is ever tried.
            if (!storageStatus.IsActive || storageStatus.StorageUrlIsWrong)
            {
                return new StorageConnectionParams(
                    StorageConnectionStatus.StorageIsLost,
                    null,
                    storageStatus,
                    System.Guid.Empty);
            }

            try
            {
                // Authentication, rights and blocked-user problems surface only here, as typed
                // exceptions, and each catch below returns its own status.
                ehk = _serverConnector.GetFullConfig(credentials);
            }
            catch (ConfigProviderAuthException ex)
            {
                ex.WriteRtLog("fail get full config. auth error");
                return new StorageConnectionParams(
                    StorageConnectionStatus.WrongUserOrPassword,
                    null,
                    storageStatus,
                    System.Guid.Empty);
            }
            catch (ConfigProviderNoRigthsToConfigureException ex)
            {
                ex.WriteRtLog("fail get full config, user has no rights to configure");
                return new StorageConnectionParams(
                    StorageConnectionStatus.NoAccessToConfigure,
                    null,
                    storageStatus,
                    System.Guid.Empty);
            }
            catch (ConfigProviderUserBlockedException ex)
            {
                ex.WriteRtLog("fail get full config, user is blocked");
                return new StorageConnectionParams(
                    StorageConnectionStatus.UserIsBlocked,
                    null,
                    storageStatus,
                    System.Guid.Empty);
            }
            catch (ConfigProviderStorageCorruptedException)
            {
                // ehk is still null here because the assignment above did not complete, so only
                // the storage id and status are carried over.
                return new StorageConnectionParams(
                    StorageConnectionStatus.EhkIsCorrupted,
                    ehk,
                    storageStatus,
                    currentStorageId);
            }
            catch (ConfigProviderLicenceException)
            {
                // As in the corrupted case, the result keeps the storage id but the config is
                // null.
                return new StorageConnectionParams(
                    StorageConnectionStatus.StorageIncorrectLicence,
                    ehk,
                    storageStatus,
                    currentStorageId);
            }
            catch (ConfigProviderException)
            {
                // Any other ConfigProviderException becomes Unknown. Exceptions outside that
                // family are not caught and reach the awaiting caller.
                return new StorageConnectionParams(
                    StorageConnectionStatus.Unknown,
                    null,
                    storageStatus,
                    System.Guid.Empty);
            }

            // Reached only when GetFullConfig returned without throwing.
            return new StorageConnectionParams(
                StorageConnectionStatus.Success,
                ehk,
                storageStatus,
                currentStorageId);
        }

        /// <summary>
        /// The checks run in a fixed order and the first failing one decides the status: exception,
        /// missing info, blocked server, wrong user name, product type mismatch, then configuration
        /// protocol mismatch. The message stays empty unless a step sets it.
        /// </summary>
        private ServerConnectionParams GetServerConnectionParams(
            Credentials credentials,
            ProductTypeInfo productTypeInfo,
            ProductTypeComparer productTypeComparer)
        {
            var message = string.Empty;
            Gardalor.ClientServer.ServerInfoEx serverInfo = null;
            string serverProtocolVersion;
            string productType;

            try
            {
                // Every exception is caught here, and the out values are unusable after a failure,
                // so every catch path returns before they are read below.
                serverInfo = _serverConnector.TryGetServerInfo(
                    credentials,
                    out serverProtocolVersion,
                    out productType);
            }
            catch (System.Exception ex)
            {
                ex.WriteRtLog("Ошибка при получении информации о сервере");

                // This is an exact type comparison, so only a ServerConnectionException itself
                // gets the localized server-unavailable text. A subclass falls through to the raw
                // exception message.
                if (ex.GetType() == typeof(ServerConnectionException))
                {
                    message = Strings.Common.MsgServerUnavailable;
                    return new ServerConnectionParams(ServerConnectionStatus.ServerConnectionError, message, serverInfo);
                }

                message = ex.Message;
                return new ServerConnectionParams(ServerConnectionStatus.ServerConnectionError, message, serverInfo);
            }

            // A null result with no exception is also treated as a connection error, with an empty
            // message.
            if (null == serverInfo)
            {
                return new ServerConnectionParams(ServerConnectionStatus.ServerConnectionError, message, null);
            }

            if (serverInfo.ServerState == ServerStates.Blocked)
            {
                return new ServerConnectionParams(ServerConnectionStatus.BlockedServer, message, serverInfo);
            }

            if (serverInfo.ServerState == ServerStates.WrongUserName)
            {
                // The WrongUserName state is split in two. If the connector reports bad
                // credentials, the wrong-user-or-password text is returned; otherwise the result
                // is IncorrectLicence with an empty message.
                if (_serverConnector.IsAuthInfoNonCorrect(credentials))
                {
                    message = Localization.Strings.DordeTec.StatusWindow.WrongUserOrPassword;
                    return new ServerConnectionParams(ServerConnectionStatus.WrongUserNameOrPassword, message,
                        serverInfo);
                }

                return new ServerConnectionParams(ServerConnectionStatus.IncorrectLicence, message, serverInfo);
            }

            var comparerResult = productTypeComparer.GetComparationResult(
                productTypeInfo,
                productType,
                serverProtocolVersion,
                serverProtocolVersion,
                Strings.GUI.AutoUpdate.ClientIncorrectProtocolVersion);

            // A product mismatch returns the comparer's own message and stops before the protocol
            // version check.
            if (!comparerResult.ProductsAreTheSame())
            {
                message = comparerResult.GetComparationResultMessage();
                return new ServerConnectionParams(ServerConnectionStatus.DifferentProductTypes, message, serverInfo);
            }

            // The server's configuration protocol version must equal the client's exactly, so any
            // difference, newer or older, returns VersionsWrongConfServ.
            if (serverInfo.ConfigurationProtocolVersion != productTypeInfo.GetConfigurationProtocolVersionNumber())
            {
                message =
                    Strings.Configurator.ConfigStorage.VersionsWrongConfServ;

                return new ServerConnectionParams(
                    ServerConnectionStatus.ConfigurationWrongVersion,
                    message,
                    serverInfo);
            }

            // Success still carries the empty message together with the fetched server info.
            return new ServerConnectionParams(ServerConnectionStatus.Success, message, serverInfo);
        }

        #endregion
    }
}
