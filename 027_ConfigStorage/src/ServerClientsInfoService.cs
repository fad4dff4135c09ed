/*
 * Repeatedly gathers monitor state from every connected remote client and sends it as JSON, with
 * this server's ID, through the server session control service. Restart starts a background loop
 * (DoAsync) that runs one collection pass, waits two seconds and repeats until its token is
 * cancelled. Each pass starts one long-running task per client connection, waits for all of them,
 * then sends whatever results were gathered. Calling Restart again cancels the earlier loop and
 * starts a fresh one with a new ClientInfoCollector.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.ClientServer.RemoteClientControl.Processors;
using Gardalor.ConfigProviding;
using Gardalor.Util;

internal class ServerClientsInfoService
{
    private readonly ServerProvidingService _serverProvidingService;
    private readonly ClientInfoSettings _clientInfoSettings;
    /// <summary>
    /// Belongs to the newest loop; Restart cancels it before replacing it, so an older loop ends at
    /// its next delay or loop check.
    /// </summary>
    private CancellationTokenSource _sendToEhkCancellationTokenSource;
    /// <summary>
    /// Pause in milliseconds between the end of one pass and the start of the next.
    /// </summary>
    private int _sendToEhkTimeoutMs = 2000;

    public ServerClientsInfoService(ServerProvidingService serverProvidingService, ClientInfoSettings clientInfoSettings)
    {
        if (serverProvidingService == null)
        {
            throw new ArgumentNullException("serverProvidingService");
        }

        _serverProvidingService = serverProvidingService;
        _clientInfoSettings = clientInfoSettings;
    }

    public void Restart()
    {
        var clientInfoCollector = new ClientInfoCollector(_serverProvidingService);

        // Null on the first call, hence the conditional access.
        _sendToEhkCancellationTokenSource?.Cancel();
        _sendToEhkCancellationTokenSource = new CancellationTokenSource();

        Task.Run(() => DoAsync(clientInfoCollector, _sendToEhkCancellationTokenSource.Token));
    }

    private async Task DoAsync(ClientInfoCollector clientInfoCollector, CancellationToken cancellationToken)
    {
        try
        {
            // Errors in a pass are logged and the loop goes on. Only cancellation ends it: it is
            // rethrown here or thrown by Task.Delay, and the outer catch absorbs it.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await CollectAndSendAsync(clientInfoCollector).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, "Ошибка при отправке данных о клиенте на ЕХК");
                }

                await Task.Delay(_sendToEhkTimeoutMs, cancellationToken).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
            // DoNothing
        }
    }

    private Task CollectAndSendAsync(ClientInfoCollector clientInfoCollector)
    {
        // LongRunning asks for a dedicated thread, because the pass blocks on synchronous waits.
        var task = new Task(() => CollectAndSend(clientInfoCollector), TaskCreationOptions.LongRunning);
        task.Start();
        return task;
    }

    private void CollectAndSend(ClientInfoCollector clientInfoCollector)
    {
        try
        {
            // Taken as a list once, so the task array size matches the number of tasks started.
            var monitorTasks = clientInfoCollector.GetClientConnections().ToList();
            var serverId = _serverProvidingService.SingleServerConfigReader.TryGetServerId();
            // A concurrent bag, because every client task adds to it in parallel; the order of
            // results is not fixed.
            var remoteClients = new ConcurrentBag<RemoteClientInfo>();

            var tasks = new Task[monitorTasks.Count];
            int taskIndex = 0;
            foreach (var monitorTask in monitorTasks)
            {
                var task = ProcessClientAsync(monitorTask, remoteClients);
                tasks[taskIndex] = task;
                taskIndex++;
            }
            // With no connections the array is empty, WaitAll returns at once and an empty client
            // list is still sent. Clients that fail never add to the bag, so they are simply
            // absent from the message.
            Task.WaitAll(tasks);

            var jsonInfo = JsonHelper.SerializeToString(new ServerRemoteClientsInfo(serverId, remoteClients.ToList()));
            try
            {
                _serverProvidingService.CurrentServerAccessor.GetServerSessionControlService()
                                       .SendRemoteClientsInfoToEhk(jsonInfo, serverId);
            }
            catch (ConfigStorageException ex)
            {
                Log.LogException(ex, "Ошибка при отправке данных о клиенте на ЕХК");
            }
        }
        catch (Exception ex)
        {
            Log.LogException(ex, "ServerClientsInfoService. Error while collect and send info about all clients");
        }
    }

    private Task ProcessClientAsync(ClientConnectionInfo monitorTask, ConcurrentBag<RemoteClientInfo> remoteClients)
    {
        var task = new Task(() => ProcessClient(monitorTask, remoteClients), TaskCreationOptions.LongRunning);
        task.Start();
        return task;
    }

    private void ProcessClient(ClientConnectionInfo monitorTask, ConcurrentBag<RemoteClientInfo> remoteClients)
    {
        try
        {
            var requestProcessor = new GetMonitorInfoProcessor
            {
                MonitorId = monitorTask.MonitorId
            };
            var transceiver = new RemoteClientCommandExecutor(_serverProvidingService, _clientInfoSettings);
            ClientMonitorInfo monitor = null;
            try
            {
                // A failed or null answer means this client is skipped by the return below without
                // affecting the others.
                monitor = (ClientMonitorInfo)transceiver.ExecuteOnClient(requestProcessor);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, string.Format("error get clients info (ExecuteForCurrentServer) {0}", requestProcessor.ClientIp));
            }

            if (monitor == null)
            {
                return;
            }

            var userRights = new RemoteClientUserRights();
            // Without a user, the rights keep their default values.
            if (monitorTask.User != null)
                userRights.MessengerCanReceiveMessages = monitorTask.User.Group.MessengerCanReceiveMessages;

            RemoteConnectionInfo connectionInfo = new RemoteConnectionInfo(monitorTask.IpAddress, monitorTask.ClientDescription, monitorTask.UserName, monitorTask.InfoChannelId, monitorTask.MonitorId);
            var remoteClientInfo = new RemoteClientInfo(monitor.ActiveGridMode, monitor.MonitoringGridInfo, connectionInfo, userRights);
            remoteClients.Add(remoteClientInfo);
        }
        catch (Exception ex)
        {
            Log.LogException(ex, $"error while processing client; ip = {monitorTask.IpAddress}, " +
                                 $"monitorId = {monitorTask.MonitorId}, userName = {monitorTask.UserName}");
        }
    }
}
