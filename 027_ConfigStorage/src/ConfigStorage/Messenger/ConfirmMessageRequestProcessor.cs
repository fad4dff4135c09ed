/*
 * Handles a request to confirm a message by forwarding it as a command to a remote client.
 * ProcessRequestInternal writes a trace entry and builds a ConfirmMessageCommandProcessor carrying
 * the request's monitor, message and receiver ids. It then runs that processor through a new
 * RemoteClientCommandExecutor, using the stored command context and the request's auth info.
 */
using System;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl.Processors;
using ConfigStorage.RequestProcessors.RemoteClients;

namespace ConfigStorage.Messenger;

/// <summary>
/// The attribute flags declare that this request needs auth, config, a license and the same
/// version.
/// </summary>
[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = true)]
internal class ConfirmMessageRequestProcessor : RemoteClientCommandRequestProcessor<ConfirmMessageRequest>
{
	private readonly ServerProvidingService _serverProvidingService;

	private readonly ClientInfoSettings _configStorageService;

	private readonly CommandContext _commandProcessorExecContext;

	public ConfirmMessageRequestProcessor(ServerProvidingService serverProvidingService, ClientInfoSettings configStorageService, CommandContext commandProcessorExecContext)
		: base(serverProvidingService, configStorageService, commandProcessorExecContext)
	{
		// The dependencies are kept here as well as passed to the base, because
		// ProcessRequestInternal builds its own executor from them.
		_serverProvidingService = serverProvidingService;
		_configStorageService = configStorageService;
		_commandProcessorExecContext = commandProcessorExecContext;
	}

	protected override void ProcessRequestInternal(ConfirmMessageRequest request)
	{
		PtzCommandValidator.Trace("ConfirmMessage", Array.Empty<string>());
		ClientSideProcessor commandProcessor = GetClientCommandProcessor(request);
		RemoteClientCommandExecutor executor = new RemoteClientCommandExecutor(_serverProvidingService, _configStorageService);
		executor.ExecuteCommand(commandProcessor, _commandProcessorExecContext, request.AuthInfo);
	}

	protected override ClientSideProcessor GetClientCommandProcessor(ConfirmMessageRequest request)
	{
		return new ConfirmMessageCommandProcessor
		{
			MonitorId = request.MonitorId,
			MessageId = request.MessageId,
			ReceiverId = request.ReceiverId
		};
	}
}
