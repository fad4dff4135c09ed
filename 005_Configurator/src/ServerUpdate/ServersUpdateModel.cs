/*
 * Drives a server update from an installer file to individual servers. The installer file is first
 * unpacked and then turned into prepared packages for each server type. A package is then sent to
 * a chosen server, where a request installs it or reverts it. Upload state, progress and version,
 * plus per-server info, download progress and freeze deadlines, are shared between public methods
 * and the event handlers of the unpacker, preparer, sender and polling collector. _lockObj guards
 * the dictionaries. Build instances through CreateAndRun, because Initialize fills the per-server
 * dictionary and starts the collector that the other methods index into.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Gardalor;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Gardalor.FileSystem;
using Gardalor.GUI;
using Gardalor.Server;
using Gardalor.ServerUpdate;
using Gardalor.ServerUpdate.Requests;
using Configurator.ServerUpdate.FileSystem;
using Gardalor.ClientServer;

namespace Configurator.ServerUpdate
{
    internal class ServersUpdateModel: IDisposable, IServersUpdateModel
    {
        /// <summary>
        /// Guards _serversUpdateInfoDict, _downloadUpdateProgress and _serverUpdateInfoFreezeTimes;
        /// the upload state fields are assigned outside it.
        /// </summary>
        private readonly object _lockObj = new object();
        private readonly IMcLogger _logger;
        private IEnumerable<SecServer> _servers;
        private readonly AuthInfo _authInfo;

        private UpdateUploadStates _updateUploadState;
        private int _updateUploadProgress;
        private string _uploadedUpdateVersion;
        private Dictionary<Guid, ServerUpdateInfo> _serversUpdateInfoDict;

        private DynamicDataAutoCollector<ServerUpdateInfo> _dataCollector;
        private readonly Dictionary<Guid, int> _downloadUpdateProgress;
        /// <summary>
        /// Per-server deadline before which DataCollectorOnDataUpdated drops polled data, so a
        /// state set locally by OverrideServerUpdateState is not replaced by a stale poll.
        /// </summary>
        private readonly Dictionary<Guid, DateTime> _serverUpdateInfoFreezeTimes;
        private const int DefaultFreezeTimeStateSeconds = 15;

        private readonly ServerUpdatePacketSender _serverUpdatePacketSender;

        private readonly UpdatePacketPreparer _updatePacketPreparer;
        private readonly string _preparedUpdatePackagesFolder;
        private readonly UpdateUnpacker _updateUnpacker;
        private readonly ServerEditions _currentServerEdition;

        /// <summary>
        /// Filled in the background by GetLocalServerId; until that request returns a ServerInfo it
        /// stays Guid.Empty and IsCurrentServer returns false for every real id.
        /// </summary>
        private Guid _currentServerId;
        private bool _disposed;

        public event Action<OverallUpdateStatus> UpdateStatusChanged;

        public ServersUpdateModel(IEnumerable<SecServer> allServers, AuthInfo authInfo)
        {
            _logger = Logger.CreateLogger("ServerUpdate");
            _servers = allServers;
            _authInfo = authInfo;

            // The exception is raised before the background id lookup, the folders and any event
            // subscriptions are set up.
            if (allServers == null)
            {
                throw new ArgumentNullException(nameof(allServers));
            }

            // Not awaited: the constructor returns before the local server id is known.
            Task.Run(() => GetLocalServerId());

            _downloadUpdateProgress = new Dictionary<Guid, int>();
            _serverUpdateInfoFreezeTimes = new Dictionary<Guid, DateTime>();

            var commonFolderInstallation = Path.Combine(SettingsProvider.GetPathToUpdatesFolder(), "CommonInstallerFiles");
            var preparedUpdatePackagesFolder = Path.Combine(SettingsProvider.GetPathToUpdatesFolder(), "PreparedUpdatePackages");
            _preparedUpdatePackagesFolder = preparedUpdatePackagesFolder;

            // Edition is picked by a case-insensitive substring test on the authorized server
            // name: "MyUltraBox" gives Ultra, any name without "ultra" gives Lite.
            _currentServerEdition = AuthorizationService.Instance.Context.ServerName.ToLowerInvariant().Contains("ultra") ? ServerEditions.Ultra : ServerEditions.Lite;

            _updateUnpacker = new UpdateUnpacker(commonFolderInstallation, _currentServerEdition);
            _updateUnpacker.UpdateUnpackSuccess += UpdateUnpackSuccess;
            _updateUnpacker.UpdateUnpackError += UpdateUnpackError;
            _updateUnpacker.UpdateUnpackProgressChanged += UpdateUnpackProgressChanged;

            var commonInstallerFolder = new DirectoryWrapper(commonFolderInstallation);
            var preparedUpdatesFolder = new DirectoryWrapper(preparedUpdatePackagesFolder);
            var fileArchiver = new FileArchiver();
            _updatePacketPreparer = new UpdatePacketPreparer(commonInstallerFolder, preparedUpdatesFolder, fileArchiver)
            { Logger = _logger };
            _updatePacketPreparer.PreparingProgressChanged += UpdatePacketPreparerOnPreparingProgressChanged;
            _updatePacketPreparer.PreparingCanceled += UpdatePacketPreparerOnPreparingCanceled;

            _serverUpdatePacketSender = new ServerUpdatePacketSender();
            _serverUpdatePacketSender.SendingCompleted += ServerUpdatePacketSenderOnSendingCompleted;
            _serverUpdatePacketSender.ProgressChanged += ServerUpdatePacketSenderOnSendingProgressChanged;
        }

        /// <summary>
        /// Constructs the model and then runs Initialize, which needs the preparer built by the
        /// constructor to check for existing packages.
        /// </summary>
        public static ServersUpdateModel CreateAndRun(IEnumerable<SecServer> allServers, AuthInfo authInfo)
        {
            var updateModel = new ServersUpdateModel(allServers, authInfo);
            updateModel.Initialize();
            return updateModel;
        }

        #region Public metohds
        /// <summary>
        /// Repeated calls return at once through _disposed. The first call detaches the handlers
        /// from the preparer, unpacker and sender, disposes the collector and cancels any running
        /// unpack.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            _updatePacketPreparer.PreparingProgressChanged -= UpdatePacketPreparerOnPreparingProgressChanged;
            _updatePacketPreparer.PreparingCanceled -= UpdatePacketPreparerOnPreparingCanceled;

            _updateUnpacker.UpdateUnpackSuccess -= UpdateUnpackSuccess;
            _updateUnpacker.UpdateUnpackError -= UpdateUnpackError;
            _updateUnpacker.UpdateUnpackProgressChanged -= UpdateUnpackProgressChanged;

            _serverUpdatePacketSender.SendingCompleted -= ServerUpdatePacketSenderOnSendingCompleted;
            _serverUpdatePacketSender.ProgressChanged -= ServerUpdatePacketSenderOnSendingProgressChanged;

            _dataCollector.Dispose();
            _updateUnpacker.CancelUnpack();
        }

        /// <summary>
        /// Replaces the server list and the collector. The old collector is unsubscribed before it
        /// is disposed, so late updates from it no longer reach DataCollectorOnDataUpdated.
        /// _serversUpdateInfoDict is not rebuilt: entries for new servers appear when their first
        /// poll result is stored.
        /// </summary>
        public void SetServers(List<SecServer> servers)
        {
            if (_dataCollector != null)
            {
                _dataCollector.DataUpdated -= DataCollectorOnDataUpdated;
                _dataCollector.Dispose();
            }

            _servers = servers;
            // Uses the same receiver type and the same 1000 argument as Initialize, so the
            // replacement collector behaves like the first one.
            _dataCollector = new DynamicDataAutoCollector<ServerUpdateInfo>(
                new ServerUpdateInfoDynamicReceiver(_authInfo, _servers),
                 1000);
            _dataCollector.DataUpdated += DataCollectorOnDataUpdated;
        }

        private void Initialize()
        {
            // Runs before the dictionary is filled so that packages already in the prepared folder
            // are reported as Uploaded from the first status.
            CheckCurrentUploadState();
            _serversUpdateInfoDict = new Dictionary<Guid, ServerUpdateInfo>();
            foreach (var server in _servers)
            {
                // Add throws ArgumentException if two servers share an Id.
                _serversUpdateInfoDict.Add(server.Id, new ServerUpdateInfo()
                {
                    ServerId = server.Id,
                    ServerName = server.Name,
                    ServerUpdateState = ServerUpdateStates.None,
                });
            }

            _dataCollector = new DynamicDataAutoCollector<ServerUpdateInfo>(
                new ServerUpdateInfoDynamicReceiver(_authInfo, _servers),
                1000);
            _dataCollector.DataUpdated += DataCollectorOnDataUpdated;
        }

        /// <summary>
        /// If the preparer finds ready packages, the state becomes Uploaded with their version.
        /// Otherwise the destination folder is cleared and the state stays NotStarted. CancelUpload
        /// also calls this to restore the state after an unpack is cancelled.
        /// </summary>
        private void CheckCurrentUploadState()
        {
            _updateUploadState = UpdateUploadStates.NotStarted;
            if (_updatePacketPreparer.SearchReadyPackages())
            {
                _uploadedUpdateVersion = _updatePacketPreparer.PreparedPackagesVersion;
                _updateUploadState = UpdateUploadStates.Uploaded;
            }
            else
            {
                _updatePacketPreparer.ClearDestinationFolder();
            }
        }

        private void GetLocalServerId()
        {
            // Asks the server on the local machine at port 8080. A null result, or a result that
            // is not a ServerInfo, leaves _currentServerId unchanged.
            var request = new ServerInfoRequest("http://127.0.0.1:8080");
            var serverInfo = RequestExecutor.ExecuteSync(request) as ServerInfo;
            if (serverInfo != null)
            {
                _currentServerId = serverInfo.ServerId;
            }
        }

        /// <summary>
        /// Builds a snapshot under the lock, copying the info list and the progress dictionary so
        /// callers can enumerate them while handlers keep writing. UploadedUpdateDate is the
        /// prepared folder's last write time only in the Uploaded state; otherwise it is
        /// DateTime.MinValue.
        /// </summary>
        public OverallUpdateStatus GetUpdateStatus()
        {
            lock (_lockObj)
            {
                return new OverallUpdateStatus
                {
                    UpdateUploadState = _updateUploadState,
                    UpdateUploadProgress = _updateUploadProgress,
                    ServersUpdateInfo = new List<ServerUpdateInfo>(_serversUpdateInfoDict.Values),
                    UploadedUpdateVersion = _uploadedUpdateVersion,
                    UploadedUpdateDate = _updateUploadState == UpdateUploadStates.Uploaded ? Directory.GetLastWriteTime(_preparedUpdatePackagesFolder) : DateTime.MinValue,
                    DownloadUpdateProgress = new Dictionary<Guid, int>(_downloadUpdateProgress)
                };
            }
        }

        /// <summary>
        /// Resets progress and raises InProgress before unpacking on the thread pool. The outcome
        /// is reported through UpdateUnpackSuccess or UpdateUnpackError, not through the returned
        /// task.
        /// </summary>
        public async Task UploadUpdate(string commonInstallerFilePath)
        {
            _updateUploadProgress = 0;
            ChangeUpdateUploadState(UpdateUploadStates.InProgress);

            await Task.Run(() => _updateUnpacker.Unpack(commonInstallerFilePath));
        }

        public async Task CancelUpload()
        {
            // Canceling is raised first, so listeners see it while the cancellation is still
            // running.
            ChangeUpdateUploadState(UpdateUploadStates.Canceling);

            // While the unpacker is still running, it is cancelled and the state is re-derived
            // from the prepared folder. Otherwise a running preparation is cancelled, and its
            // PreparingCanceled event resets the state.
            if (_updateUnpacker.CurrentUpdatingState == UnpackUpdatingState.Updating)
            {
                await Task.Run(_updateUnpacker.CancelUnpack);
                CheckCurrentUploadState();
            }
            else
            {
                if (_updatePacketPreparer.IsPreparingProcessing)
                {
                    _updatePacketPreparer.CancelPreparing();
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id. It also returns null when the request throws; that
        /// exception is logged first.
        /// </summary>
        public async Task<ServerInfo> GetServerInfo(Guid serverId)
        {
            return await Task.Run(() =>
            {
                try
                {
                    var secServer = FindSecServerById(serverId);
                    if (secServer == null)
                    {
                        return null;
                    }

                    var request = new ServerInfoRequest(secServer.GetServerUrl());

                    var info = RequestExecutor.ExecuteSync(request) as ServerInfo;
                    return info;
                }
                catch (Exception e)
                {
                    _logger.LogException(e, "Ошибка при попытке узнать информацию о сервере в ЦАС");
                    return null;
                }
            });
        }

        /// <summary>
        /// True when the server's version is higher than the downloaded package's version. Example:
        /// server "2.1.0" and package "2.0.5" gives true. An unknown id throws
        /// KeyNotFoundException. System.Version's constructor throws on null, empty or malformed
        /// strings, so both versions must be parseable.
        /// </summary>
        public bool CheckIfDowngrade(Guid serverId)
        {
            var serverUpdateInfo = _serversUpdateInfoDict[serverId];
            var versionOnServer = new Version(serverUpdateInfo.ServerVersion);
            var versionToUpload = new Version(serverUpdateInfo.DownloadedUpdateVersion);

            return versionOnServer > versionToUpload;
        }

        public bool IsCurrentServer(Guid serverId)
        {
            return serverId == _currentServerId;
        }

        /// <summary>
        /// Returns an empty string instead of null when no server matches the id.
        /// </summary>
        public string GetServerIpById(Guid serverId)
        {
            var server = FindSecServerById(serverId);
            if (server == null)
            {
                return string.Empty;
            }

            return server.Ip;
        }

        /// <summary>
        /// Flow: progress reset to 0, state frozen as Downloading, send the package chosen for the
        /// server's type, then unfreeze. The SendingToServerStarted subscription lives only for
        /// this call and is removed in finally even when the send throws.
        /// </summary>
        public async Task DownloadUpdateToServer(Guid serverId)
        {
            var secServer = FindSecServerById(serverId);
            lock (_lockObj)
            {
                _downloadUpdateProgress[serverId] = 0;
            }
            // A freeze of int.MaxValue seconds is about 68 years ahead, so polls are ignored until
            // the sender reports the start and the freeze drops to 15 seconds, or the catch below
            // sets it to 0.
            OverrideServerUpdateState(serverId, ServerUpdateStates.Downloading, int.MaxValue);

            _serverUpdatePacketSender.SendingToServerStarted += ServerUpdatePacketSenderOnSendingStarted;
            try
            {
                // ServerType comes from the per-server info, which the collector overwrites with
                // polled data.
                var targetServerType = _serversUpdateInfoDict[serverId].ServerType;
                var packageToSend = _updatePacketPreparer.GetPreparedPackage(targetServerType);
                await _serverUpdatePacketSender.SendUpdatePacketToServerAsync(secServer, _authInfo, packageToSend);
            }
            catch (Exception)
            {
                // Переводим в исходное состояние, что бы не пугать пользователя "невыполненной 15-сек задачей"
                OverrideServerUpdateState(serverId, ServerUpdateStates.Downloading, 0);
                // A zero-second deadline is already past, so the next poll replaces the
                // Downloading state; the bare throw keeps the original stack trace.
                throw;
            }
            finally
            {
                _serverUpdatePacketSender.SendingToServerStarted -= ServerUpdatePacketSenderOnSendingStarted;
            }
        }

        /// <summary>
        /// Shortens the indefinite freeze from DownloadUpdateToServer to
        /// DefaultFreezeTimeStateSeconds once the transfer has actually started.
        /// </summary>
        private void ServerUpdatePacketSenderOnSendingStarted(SecServer server)
        {
            OverrideServerUpdateState(server.Id, ServerUpdateStates.Downloading, DefaultFreezeTimeStateSeconds);
        }

        public void CancelDownloadToServer(Guid serverId)
        {
            _serverUpdatePacketSender.CancelDownloadToServer(serverId);
        }

        /// <summary>
        /// The state is frozen as Updating for 15 seconds before the request is sent, so polls
        /// during the command do not revert it. An error returned by ExecuteNoResult is thrown
        /// inside the task and surfaces at the await.
        /// </summary>
        public async Task InstallUpdate(Guid serverId)
        {
            var secServer = FindSecServerById(serverId);
            OverrideServerUpdateState(serverId, ServerUpdateStates.Updating, DefaultFreezeTimeStateSeconds);

            var command = new RunServerUpdateRequest(secServer.GetServerUrl(), _authInfo);

            await Task.Run(() =>
            {
                var error = RequestExecutor.ExecuteNoResult(command);
                if (error != null)
                {
                    throw error;
                }
            });
        }

        /// <summary>
        /// Sends the revert with the current credentials. After an authentication failure it
        /// retries once with AuthInfo.GetDefault(). Any error still left after the retry sets the
        /// state to None with a 2-second freeze and is rethrown.
        /// </summary>
        public async Task UndoUpdate(Guid serverId)
        {
            var secServer = FindSecServerById(serverId);
            OverrideServerUpdateState(serverId, ServerUpdateStates.Undoing, DefaultFreezeTimeStateSeconds);

            var command = new RunServerRevertRequest(secServer.GetServerUrl(), _authInfo);

            Exception error = null;
            // The lambda assigns the captured local, so the error is read after the await instead
            // of being thrown on the pool thread.
            await Task.Run(() => error = RequestExecutor.ExecuteNoResult(command));

            if (error != null && error is ServerNotAuthentificatedException)
            {
                // если это ошибка аутентификации, то поработаем на дефолтных логин-пароле
                _logger.LogInfo($"Не прошла команда откат на сервере {secServer.GetServerUrl()} с текущими логином-паролем. Ошибка аутентификации. Попытаемся с дефолтными.");
                var newCommand = new RunServerRevertRequest(secServer.GetServerUrl(), AuthInfo.GetDefault());
                await Task.Run(() => error = RequestExecutor.ExecuteNoResult(newCommand));

                if (error != null && error is ServerNotAuthentificatedException)
                {
                    _logger.LogInfo($"Ошибка отката на сервере {secServer.GetServerUrl()}. Не удалось аутентифицироваться в т.ч. и с дефолтными логином-паролем.");
                }
            }

            if (error != null)
            {
                OverrideServerUpdateState(serverId, ServerUpdateStates.None, 2);
                throw error;
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Sets the state and then raises UpdateStatusChanged with a fresh snapshot. Subscribers
        /// run synchronously on the calling thread.
        /// </summary>
        private void ChangeUpdateUploadState(UpdateUploadStates newState)
        {
            _updateUploadState = newState;
            UpdateStatusChanged?.Invoke(GetUpdateStatus());
        }

        /// <summary>
        /// Preparation runs on the thread pool. On failure it logs, shows a message through the GUI
        /// dispatcher and falls back to NotStarted.
        /// </summary>
        private void UpdateUnpackSuccess(string version)
        {
            Task.Run(async () =>
            {
                try
                {
                    await _updatePacketPreparer.PrepareAllPackagesAsync(version, _currentServerEdition, true);
                }
                catch (Exception e)
                {
                    _logger.LogException(e, "error while PrepareAllPackagesAsync");
                    GUIcommon.BeginInvokeIfRequired(() => GUIcommon.ShowInfo(Localization.Strings.Configurator.ServerUpdate.IncorrectPacketError));
                    ChangeUpdateUploadState(UpdateUploadStates.NotStarted);
                }

                // Runs after a failed preparation too. Only IsPackagesReady decides whether the
                // version is recorded and the state becomes Uploaded, and the installer folder is
                // then cleared in the background.
                GUIcommon.BeginInvokeIfRequired(() =>
                {
                    if (_updatePacketPreparer.IsPackagesReady)
                    {
                        _uploadedUpdateVersion = version;
                        ChangeUpdateUploadState(UpdateUploadStates.Uploaded);
                        Task.Factory.StartNew(_updateUnpacker.TryClearCommonInstallerFolder);
                    }
                });
            });
        }

        /// <exception cref="UpdateUnpackException"></exception>
        private void UpdateUnpackError(UpdateUnpackException updateUnpackException)
        {
            // CurrentDispatcher belongs to the thread raising the event, so Invoke runs the
            // delegate on that same thread, and the rethrown exception propagates back to whoever
            // raised UpdateUnpackError. NoError leaves the upload state untouched.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
              () =>
              {
                  if (updateUnpackException.UnpackUpdatingError == UnpackUpdatingError.NoError)
                  {
                      return;
                  }
                  ChangeUpdateUploadState(UpdateUploadStates.NotStarted);
                  throw updateUnpackException;
              }
            );
        }

        /// <summary>
        /// Clears the unpacked installer files in the background, drops the state back to
        /// NotStarted and forgets the uploaded version.
        /// </summary>
        private void UpdatePacketPreparerOnPreparingCanceled()
        {
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
              () =>
              {
                  Task.Factory.StartNew(_updateUnpacker.TryClearCommonInstallerFolder);
                  ChangeUpdateUploadState(UpdateUploadStates.NotStarted);
                  _uploadedUpdateVersion = null;
              }
            );
        }

        /// <summary>
        /// Unpacking fills the first half of the combined bar with integer division. Example: 60
        /// gives 30, and 101 would give 50.
        /// </summary>
        private void UpdateUnpackProgressChanged(int progress)
        {
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                 () => _updateUploadProgress = progress / 2
           );
        }

        /// <summary>
        /// Preparation fills the second half: 60 gives 50 + 30 = 80, and 51 gives 50 + 25 = 75.
        /// With 0–100 inputs, both stages together cover 0–100 without overlap.
        /// </summary>
        private void UpdatePacketPreparerOnPreparingProgressChanged(int progress)
        {
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
              () =>
                  _updateUploadProgress = 50 + progress / 2
              );
        }

        /// <summary>
        /// Sets the state and clears Error only for servers already in the dictionary. The freeze
        /// deadline (now plus freezeSeconds, 5 by default) is stored for any id. The event is
        /// raised after the lock is released, and GetUpdateStatus takes the lock again for the
        /// snapshot.
        /// </summary>
        private void OverrideServerUpdateState(Guid serverId, ServerUpdateStates serverUpdateState, int freezeSeconds = 5)
        {
            lock (_lockObj)
            {
                if (_serversUpdateInfoDict.ContainsKey(serverId))
                {
                    _serversUpdateInfoDict[serverId].ServerUpdateState = serverUpdateState;
                    _serversUpdateInfoDict[serverId].Error = ServerUpdateErrors.NoError;
                }

                _serverUpdateInfoFreezeTimes[serverId] = DateTime.Now.AddSeconds(freezeSeconds);
            }
            UpdateStatusChanged?.Invoke(GetUpdateStatus());
        }

        /// <summary>
        /// A null result throws before any state changes. State updates for success and
        /// cancellation are applied first; then an exception carried in the result is thrown back
        /// to the sender that raised the event.
        /// </summary>
        private void ServerUpdatePacketSenderOnSendingCompleted(SendPacketToServerResult sendPacketToServerResult)
        {
            if (sendPacketToServerResult == null)
            {
                throw new ArgumentNullException(nameof(sendPacketToServerResult));
            }

            if (sendPacketToServerResult.IsSuccess)
            {
                var serverId = sendPacketToServerResult.TargetServerId;
                lock (_lockObj)
                {
                    var targetServer = _serversUpdateInfoDict[serverId];
                    // The check promotes only servers still in Downloading, so a state set
                    // meanwhile (for example by a poll) is not overwritten. The version stamped is
                    // the one uploaded locally.
                    if (targetServer.ServerUpdateState == ServerUpdateStates.Downloading)
                    {
                        targetServer.ServerUpdateState = ServerUpdateStates.Downloaded;
                        targetServer.DownloadedUpdateVersion = _uploadedUpdateVersion;
                    }
                }
            }
            if (sendPacketToServerResult.Cancelled)
            {
                var serverId = sendPacketToServerResult.TargetServerId;
                lock (_lockObj)
                {
                    // A cancelled send puts the server back to ReadyToUpdateProcess. The indexer
                    // throws if the id is not in the dictionary.
                    _serversUpdateInfoDict[serverId].ServerUpdateState = ServerUpdateStates.ReadyToUpdateProcess;
                }
            }

            if (sendPacketToServerResult.Exception != null)
            {
                throw sendPacketToServerResult.Exception;
            }
        }

        /// <summary>
        /// Stores the latest progress per server without raising UpdateStatusChanged; the value
        /// appears in the next GetUpdateStatus snapshot.
        /// </summary>
        private void ServerUpdatePacketSenderOnSendingProgressChanged(SendPacketToServerProgress sendPacketToServerProgress)
        {
            if (sendPacketToServerProgress == null)
            {
                throw new ArgumentNullException(nameof(sendPacketToServerProgress));
            }

            var serverId = sendPacketToServerProgress.TargetServerId;
            var progress = sendPacketToServerProgress.Progress;

            lock (_lockObj)
            {
                _downloadUpdateProgress[serverId] = progress;
            }
        }

        /// <summary>
        /// Called for each polled server. A server missing from the collected map gets a None
        /// placeholder; _servers.First throws if the id is not in the list either. The result is
        /// kept only when no freeze is active.
        /// </summary>
        private void DataCollectorOnDataUpdated(Guid serverId)
        {
            var dataCollected = _dataCollector.CollectedDataMap();

            ServerUpdateInfo serverUpdateInfo;
            if (dataCollected.ContainsKey(serverId))
            {
                serverUpdateInfo = dataCollected[serverId];
            }
            else
            {
                var secServer = _servers.First(server => server.Id == serverId);

                serverUpdateInfo = new ServerUpdateInfo
                {
                    ServerId = serverId,
                    ServerName = secServer.Name,
                    ServerUpdateState = ServerUpdateStates.None
                };
            }

            lock (_lockObj)
            {
                // Example: InstallUpdate at 12:00:00 sets a 15-second freeze, so polls arriving
                // before 12:00:15 are discarded.
                if (_serverUpdateInfoFreezeTimes.ContainsKey(serverId) && _serverUpdateInfoFreezeTimes[serverId] > DateTime.Now)
                {
                    return;
                }

                serverUpdateInfo.ServerId = serverId;
                // A Downloaded report counts only when the local package is Uploaded with an equal
                // version. Example: the server says Downloaded "1.2" while "1.3" is uploaded, so
                // the server becomes ReadyToUpdateProcess with an empty version.
                if (serverUpdateInfo.ServerUpdateState == ServerUpdateStates.Downloaded)
                {
                    // такая штука может возникнуть если раньше заливали на сервер одну версию, а потом,
                    // в рамках одной сессии работы с конфигуратором, загрузили на сервер новую:  
                    // тогда в GetStatusAll описание в assembly по URL по прежнему содержит информацию
                    if (_updateUploadState != UpdateUploadStates.Uploaded ||
                        !VersionLogicHelper.VersionsAreEqual(_uploadedUpdateVersion, serverUpdateInfo.DownloadedUpdateVersion))
                    {
                        serverUpdateInfo.ServerUpdateState = ServerUpdateStates.ReadyToUpdateProcess;
                        serverUpdateInfo.DownloadedUpdateVersion = string.Empty;
                    }
                }

                // Indexer assignment adds entries for servers not yet present, such as those
                // introduced through SetServers.
                _serversUpdateInfoDict[serverId] = serverUpdateInfo;
            }
        }

        /// <summary>
        /// Returns null when no server in the current list has this id.
        /// </summary>
        private SecServer FindSecServerById(Guid serverId)
        {
            return _servers.FirstOrDefault(secServer => secServer.Id == serverId);
        }
        #endregion
    }
}
