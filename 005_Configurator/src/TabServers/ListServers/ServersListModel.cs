/*
 * Polls the state of every configured server in the background and reports each result through
 * events. StartUpdatingServers first retries loading the storage id every 5 seconds until it is
 * non-empty or the model is disposed. It then raises StorageIdChanged and starts a dedicated
 * thread running ServersUpdatingAsync. Each pass of that loop reads the timed connection info
 * once, runs UpdateServerStateAsync for every server on its own task, waits for all of them and
 * then sleeps 5 seconds. Dispose only sets a flag that both loops check before each iteration, so
 * the work stops at the next check. Events are raised on background threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.SelfDiagnostics;
using Gardalor.Util;
using Configurator.Common;
using Configurator.ConnectToServer;

namespace Configurator.TabServers.ListServers
{
    class ServersListModel : IDisposable
    {
        public event Action<Guid> StorageIdChanged;
        public event Action<Guid, bool> ServerUpdatingStatusChanged;
        public event Action<Guid, FullServerState> FullServerStateChanged;
        
        /// <summary>
        /// Written by Dispose on the caller's thread and read by the polling loops on other
        /// threads; volatile makes the write visible to those loops.
        /// </summary>
        private volatile bool _updatingIsTerminated;
        private Guid _storageId;
        private readonly IServerConnector _serverConnector;
        private readonly IAdvancedConfigProvider _configProvider;
        private readonly CommonConfig _config;
        private readonly ConfiguratorServerInfo _configuratorServerInfo;
        private TimedServersConnectionsInfo _timedServersConnectionsInfo;
        /// <summary>
        /// Shared by all per-server tasks and all passes. ServersOperationHelper updates it, and
        /// UpdateServerStorageStatus reads it to pick NeedUpdate.
        /// </summary>
        private readonly List<Guid> _wrongVersionedServers = new List<Guid>();

        public ServersListModel(
            IServerConnector serverConnector,
            IAdvancedConfigProvider configProvider,
            CommonConfig config,
            ConfiguratorServerInfo configuratorServerInfo)
        {
            _serverConnector = serverConnector;
            _configProvider = configProvider;
            _config = config;
            _configuratorServerInfo = configuratorServerInfo;
        }

        public void Dispose()
        {
            _updatingIsTerminated = true;
        }
        
        public async void StartUpdatingServers()
        {
            // If Dispose ends this loop before a valid id arrives, the event and the thread start
            // below still run. The thread's own loop then exits at once because the flag is
            // already set.
            while (!_updatingIsTerminated)
            {
                _storageId = await LoadStorageIdAsync();
                
                if (_storageId != Guid.Empty)
                    break;
                
                Logger.LogError("Не удалось получить информацию с главного сервера: _storageId == Guid.Empty");
                Thread.Sleep(5000);
            }
            
            StorageIdChanged?.Invoke(_storageId);
            ThreadUtils.CreateThread(ServersUpdatingAsync, "Check servers states thread").Start();
        }

        private async void ServersUpdatingAsync()
        {
            while (!_updatingIsTerminated)
            {
                try
                {
                    // Read once per pass, so every server in the pass is judged against the same
                    // storage time and connection map.
                    _timedServersConnectionsInfo = _configProvider.GetTimedServersConnectionsInfo();
                    var updatingThreads = new List<Task>();
                    
                    foreach (var server in _config.Servers)
                    {
                        // Each foreach iteration captures its own server. LongRunning asks for a
                        // dedicated thread because each update blocks on network calls.
                        var updatingThread = new Task(() => UpdateServerStateAsync(server),
                            TaskCreationOptions.LongRunning);
                        updatingThread.Start();
                        updatingThreads.Add(updatingThread);
                    }
                    
                    // Waiting for all servers before the sleep keeps passes from overlapping, so a
                    // slow server delays the next pass for every server.
                    await Task.WhenAll(updatingThreads);
                }
                catch (Exception e)
                {
                    // An exception thrown from any per-server task surfaces here through WhenAll.
                    // It is logged, and polling resumes after the sleep.
                    Logger.LogError(e, "Ошибка в потоке обновления информации о серверах");
                }
                finally
                {
                    Thread.Sleep(5000);
                }
            }
        }
        
        /// <summary>
        /// Takes an object. Items that are not a SecServer are skipped without raising any event.
        /// </summary>
        private void UpdateServerStateAsync(object serverItemVm)
        {
            var secServer = serverItemVm as SecServer;
            if (secServer == null)
                return;
            
            // Raised with true here and with false at the end, so subscribers can mark this server
            // as being refreshed for the duration of the update.
            ServerUpdatingStatusChanged?.Invoke(secServer.Id, true);
            ServerInfo serverInfo = null;
            
            try
            {
                var credentials = _configuratorServerInfo.Credentials.GetCopy();
                var serverUrl = new Credentials(secServer.Ip, secServer.Port, credentials.GetAuthInfo());
                
                serverInfo = _serverConnector.TryGetServerInfo(serverUrl, out _, out _);
                
                // A reply from a different server at this address is discarded. The server then
                // shows as Disconnect, as if unreachable.
                if (serverInfo != null && serverInfo.ServerId != secServer.Id)
                {
                    serverInfo = null;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Ошибка получения информации о сервере");
            }

            // Issues are fetched even when serverInfo is null. Result blocks this task's thread
            // until the fetch completes.
            var issuesTask = IssuesProvider.GetIssues(secServer.GetServerUrl(), _configuratorServerInfo.Credentials.GetCopy());
            var serverIssues = issuesTask.Result;
            
            // Must run before UpdateServerStorageStatus, which reads the list this call refreshes.
            ServersOperationHelper.UpdateWrongVersionServersList(serverInfo, secServer, _wrongVersionedServers);
            
            FullServerState fullServerState = new FullServerState(serverIssues);
            fullServerState.UpdateServerOnOffStatus(serverInfo);
            fullServerState.UpdateServerStorageStatus(_storageId, _timedServersConnectionsInfo, _wrongVersionedServers, secServer.Id);
            
            FullServerStateChanged?.Invoke(secServer.Id, fullServerState);
            ServerUpdatingStatusChanged?.Invoke(secServer.Id, false);
        }

        /// <summary>
        /// Runs the blocking GetStorageId call on the thread pool. A ConfigProviderException
        /// becomes Guid.Empty, which StartUpdatingServers treats as a signal to retry.
        /// </summary>
        private async Task<Guid> LoadStorageIdAsync()
        {
            var storageId = await Task.Run(() =>
            {
                try
                {
                    return _configProvider.GetStorageId();
                }
                catch (ConfigProviderException e)
                {
                    Logger.LogError(e, "Ошибка при выставлении id хранилища.");
                    return Guid.Empty;
                }
            });

            return storageId;
        }
    }
}
