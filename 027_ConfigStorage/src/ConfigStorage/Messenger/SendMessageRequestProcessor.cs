/*
 * Handles a request to send a messenger message by issuing one command per recipient. Validation
 * looks up the authenticated user and rejects the request unless that user's group may send
 * messages. ProcessRequestInternal stores the request, then builds a SendMessageCommandProcessor
 * for each recipient id and runs each one through a single shared RemoteClientCommandExecutor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl.Processors;
using Gardalor.Config;
using ConfigStorage.RequestProcessors.RemoteClients;

namespace ConfigStorage.Messenger;

[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = true)]
internal class SendMessageRequestProcessor : RemoteClientCommandRequestProcessor<SendMessageRequest>
{
	/// <summary>
	/// ProcessRequestInternal sets this and the Guid overload of GetClientCommandProcessor reads
	/// its Message, so it must be assigned before that overload runs.
	/// </summary>
	private SendMessageRequest _request;

	private readonly IAuthorizator _authorizator;

	private readonly ServerProvidingService _serverProvidingService;

	private readonly ClientInfoSettings _configStorageService;

	private readonly CommandContext _commandProcessorExecContext;

	public SendMessageRequestProcessor(IAuthorizator authorizator, ServerProvidingService serverProvidingService, ClientInfoSettings configStorageService, CommandContext commandProcessorExecContext)
		: base(serverProvidingService, configStorageService, commandProcessorExecContext)
	{
		_authorizator = authorizator;
		_serverProvidingService = serverProvidingService;
		_configStorageService = configStorageService;
		_commandProcessorExecContext = commandProcessorExecContext;
	}

	protected override Exception _ValidateRequestSafe(SendMessageRequest request)
	{
		User user = _authorizator.TryGetAuthenticatedUser(request.AuthInfo);
		// A null user and a user whose group lacks the send permission get the same access-denied
		// exception. Returning null means the request passed.
		if (!((user != null) ? user.Group.MessengerCanSendMessages : false))
		{
			return new ServerAccessDeniedException("send message RQ validate request" + GetType().Name);
		}
		return null;
	}

	protected override void ProcessRequestInternal(SendMessageRequest request)
	{
		PtzCommandValidator.Trace("SendMessage", Array.Empty<string>());
		_request = request;
		// Recipient ids keep list order. A duplicate id gives a repeated command, and an empty
		// list sends nothing.
		IEnumerable<Guid> recipientIds = request.Message.Recipients.Select((Recipient recipientModel) => recipientModel.Id);
		RemoteClientCommandExecutor executor = new RemoteClientCommandExecutor(_serverProvidingService, _configStorageService);
		// The projection is lazy, so each command processor is built just before it is executed.
		foreach (ClientSideProcessor commandProcessor in recipientIds.Select(new Func<Guid, ClientSideProcessor>(GetClientCommandProcessor)))
		{
			executor.ExecuteCommand(commandProcessor, _commandProcessorExecContext, request.AuthInfo);
		}
	}

	protected ClientSideProcessor GetClientCommandProcessor(Guid clientId)
	{
		return new SendMessageCommandProcessor
		{
			MonitorId = clientId,
			Message = _request.Message
		};
	}

	/// <summary>
	/// This overload targets only the request's own MonitorId, whereas ProcessRequestInternal
	/// addresses every recipient.
	/// </summary>
	protected override ClientSideProcessor GetClientCommandProcessor(SendMessageRequest request)
	{
		return new SendMessageCommandProcessor
		{
			MonitorId = request.MonitorId,
			Message = request.Message
		};
	}
}
