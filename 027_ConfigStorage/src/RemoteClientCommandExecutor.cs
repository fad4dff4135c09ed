/*
 * Routes a command to where it must run: on this server, on a connected client through an info
 * channel, or on a parent server through a redirect request. For client-side commands,
 * ExecuteOnClient registers a wait handle under the processor Id and sends an event to the client.
 * It then blocks until CompleteClientCommand stores the client's result under the same Id and
 * signals the handle. Both static maps are shared by every instance and guarded by the lock on the
 * wait-handle map, and the waiting call removes its entries when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading;

using Gardalor;
using Gardalor.Config;
using Gardalor.ClientServer;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.ClientServer.RemoteClientControl.Processors;
using Gardalor.RealTimeFrameProviding;

using ConfigStorage.RequestProcessors;



class RemoteClientCommandExecutor {
	#region Fields

	readonly ServerProvidingService _serverProvidingService;
	/// <summary>
	/// The constructor does not check this for null. It is read only in GetInfoChannelClient, when
	/// the processor has no MonitorId.
	/// </summary>
	readonly ClientInfoSettings _systemRemoteClientsControlService;

	/// <summary>
	/// Объекты для синхронизации потоков при запросе удалённого выполнения.
	/// </summary>
	static readonly Dictionary<Guid, ManualResetEvent> _remoteExecuteWaitHandlesMap = new Dictionary<Guid, ManualResetEvent>();


	/// <summary>
	/// Результаты выполнения команд на клиентах для возвращения в потоки-запросы после срабатывания WaitHandle.
	/// </summary>
	static readonly Dictionary<Guid, RemoteClientCommandResult> _remoteExecuteResultMap = new Dictionary<Guid, RemoteClientCommandResult>();

	#endregion

	#region Construction

	public RemoteClientCommandExecutor(ServerProvidingService serverProvidingService, ClientInfoSettings clientInfoSettings) {
		if (serverProvidingService == null) {
			throw new ArgumentNullException("serverProvidingService");
		}
		_serverProvidingService = serverProvidingService;
		_systemRemoteClientsControlService = clientInfoSettings;
	}

	#endregion

	#region Services

	/// <summary>
	/// Выполнение команды здесь, на клиенте или через вышестоящий сервер.
	/// </summary>
	/// <param name="commandProcessor"></param>
	/// <param name="context"></param>
	/// <param name="authInfo"></param>
	/// <returns></returns>
	public object ExecuteCommand(CommandProcessor commandProcessor, CommandContext context, AuthInfo authInfo) {
		if (commandProcessor == null) {
			throw new ArgumentNullException("commandProcessor");
		}
		if (authInfo == null) {
			throw new ArgumentNullException("authInfo");
		}
		// On a receiving station, plain processors run locally and client-side processors go to a
		// client. Elsewhere every command is forwarded to the parent server with the caller's auth
		// info.
		if (_serverProvidingService.RedirectService.IsReceivingStation()) {	// приёмная станция
			var clientSideProcessor = commandProcessor as ClientSideProcessor;
			if (clientSideProcessor == null) {
				return commandProcessor.Execute(context);
			}
			return ExecuteOnClient(clientSideProcessor);
		} else {
			return ExecuteOnParentServer(commandProcessor, authInfo);
		}
	}

	CommonConfig GetConfigFromBackup() {
		return _serverProvidingService.ConfigProvider.GetConfig();
	}

	public object ExecuteOnClient(ClientSideProcessor clientSideProcessor) {
		if (clientSideProcessor == null) {
			throw new ArgumentNullException("clientSideProcessor");
		}

		// The handle is registered before the event is sent, so a fast reply can find it.
		// CompleteClientCommand ignores any result whose Id has no handle.
		var remoteExecuteWaitHandle = new ManualResetEvent(false);
		lock (_remoteExecuteWaitHandlesMap) {
			// Add throws ArgumentException if this Id is already waiting. That happens before the
			// try block, so the entries of the waiting call are left alone.
			_remoteExecuteWaitHandlesMap.Add(clientSideProcessor.Id, remoteExecuteWaitHandle);
		}
		try {
			// The event carries the Id of the config server entry that matches
			// ChannelSupport.GetServerId(). First throws InvalidOperationException if there is no
			// such entry.
			var newCoreEvent = CoreEvent.CreateSystemEvent(new UnifiedExternalCommandEvent(GetConfigFromBackup().Servers.First(x => x.Id == ChannelSupport.GetServerId()).Id, clientSideProcessor, clientSideProcessor.MonitorId), InitiatorProvider.GetInitiator(SystemInitiatorTypes.Server), EventCategories.Unknown);
			SendCoreEventToClient(clientSideProcessor, newCoreEvent);

			// Without delivery notification the method returns null as soon as the event is sent,
			// and the finally block still removes the handle.
			if (clientSideProcessor.DisableDeliveryNotification) {
				return null;
			}

			// Waits up to 60000 ms, which is 60 seconds.
			if (!remoteExecuteWaitHandle.WaitOne(60000)) {
				throw new TimeoutException(String.Format("Не дождались ответа клиента, ip = {0}", clientSideProcessor.ClientIp));
			}
			lock (_remoteExecuteWaitHandlesMap) {
				// The result is present here because CompleteClientCommand adds it before calling
				// Set, under the same lock.
				RemoteClientCommandResult remoteClientCommandResult = _remoteExecuteResultMap[clientSideProcessor.Id];
				if (remoteClientCommandResult.ExecutionException != null) {
					throw new ExecuteException("Произошла ошибка выполнения команды на стороне клиента", remoteClientCommandResult.ExecutionException);
				}
				return remoteClientCommandResult.ResultObject;
			}
		}
		finally {
			// Cleanup runs on every exit: return, timeout or exception. After it, a late result
			// for this Id finds no handle and is dropped.
			lock (_remoteExecuteWaitHandlesMap) {
				_remoteExecuteWaitHandlesMap.Remove(clientSideProcessor.Id);
				_remoteExecuteResultMap.Remove(clientSideProcessor.Id);
			}

		}
	}

	public void CompleteClientCommand(RemoteClientCommandResult remoteClientCommandResult) {
		if (remoteClientCommandResult == null) {
			throw new ArgumentNullException("remoteClientCommandResult");
		}

		lock (_remoteExecuteWaitHandlesMap) {
			ManualResetEvent remoteExecuteWaitHandle;
			if (_remoteExecuteWaitHandlesMap.TryGetValue(remoteClientCommandResult.RemoteClientCommandId, out remoteExecuteWaitHandle)) {
				_remoteExecuteResultMap.Add(remoteClientCommandResult.RemoteClientCommandId, remoteClientCommandResult);
				remoteExecuteWaitHandle.Set();
			}
		}
	}

	object ExecuteOnParentServer(CommandProcessor commandProcessor, AuthInfo authInfo) {
		try {
			// Any failure is reported and then passed on to the caller.
			return RequestDispatcher.Execute(new RedirectClientSideProcessorRequest(_serverProvidingService.RedirectService.GetStorageInfo().StorageUrl, authInfo, commandProcessor));
		}
		catch (Exception e) {
			// The bare throw passes on the original exception with its stack trace.
			ErrorReporter.Report(e, "fdkgkgfm,dgfldgffdg");
			throw;
		}
	}

	#endregion

	#region Отправка команд клиентам

	void SendCoreEventToClient(ClientSideProcessor clientSideProcessor, CoreEvent coreEvent) {
		var remoteInfoChannelClient = GetInfoChannelClient(clientSideProcessor);
		// Null means no info channel matched the processor's MonitorId, IP or login.
		if (remoteInfoChannelClient == null) {
			throw new ClientNotFoundExecuteException("Не найден подходящий инфо-канал для отправки события, содержащего команду");
		}

		remoteInfoChannelClient.SendEvent(coreEvent);
	}

	/// <summary>
	/// A non-empty ClientIp takes precedence, and the login is compared only when the IP is empty.
	/// Either way the monitor number must match. Example: IP empty, login "op", Monitor 2 matches a
	/// client with UserName "op" on monitor 2.
	/// </summary>
	bool IsTheClient(ClientSideProcessor clientSideProcessor, RemoteClientInfo remoteClientInfo) {
		if (!String.IsNullOrEmpty(clientSideProcessor.ClientIp)) {
			return remoteClientInfo.RemoteConnectionInfo.IpAddress.Equals(clientSideProcessor.ClientIp) && remoteClientInfo.MonitorInfo.MonitorNum == clientSideProcessor.Monitor;
		}
		if (!String.IsNullOrEmpty(clientSideProcessor.ClientLogin)) {
			return clientSideProcessor.ClientLogin.Equals(remoteClientInfo.RemoteConnectionInfo.UserName) && remoteClientInfo.MonitorInfo.MonitorNum == clientSideProcessor.Monitor;
		}
		return false;
	}

	InfoChannelClient GetInfoChannelClient(ClientSideProcessor clientSideProcessor) {
		var allInfoChannelClients = ChannelRegistry.GetWorkers();

		// Keeps only the workers whose processor is an InfoChannelClient.
		var infoChannelClients = allInfoChannelClients.
			Where(x => x.Value.GetProcessor() is InfoChannelClient).
			Select(x => x.Value.GetProcessor()).Cast<InfoChannelClient>();

		// When MonitorId is set, it alone decides the match. If no channel has it, the result is
		// null, with no fallback to IP or login.
		if (clientSideProcessor.MonitorId != Guid.Empty) {
			return infoChannelClients.FirstOrDefault(a => a.ClientData.MonitorId == clientSideProcessor.MonitorId);
		}

		var remoteClientsInfo = _systemRemoteClientsControlService._sqbw8Qoar9X63vILSitAmHJJXvt.GetRemoteClientsInfo();

		// Only the remote clients of this server are considered.
		var suitableInfoChannelClients = remoteClientsInfo.GetAllRemoteClientsInfo(ChannelSupport.GetServerId()).Where(a => IsTheClient(clientSideProcessor, a)).ToList();

		if (!suitableInfoChannelClients.Any()) {
			return null;
		}
		// If several clients match, only the MonitorId of the first is used to pick the channel.
		return infoChannelClients.FirstOrDefault(a => a.ClientData.MonitorId == suitableInfoChannelClients.First().RemoteConnectionInfo.MonitorId);
	}

	#endregion

}
