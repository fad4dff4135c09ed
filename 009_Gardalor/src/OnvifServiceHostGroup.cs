/*
 * Builds, opens and later shuts down a group of six WCF ServiceHost instances for the ONVIF
 * device, media, events, analytics device, analytics rule and receiver services. Each host listens
 * on HTTP and HTTPS on all interfaces, and several hosts share one channel provider, profile
 * generator and statistics updater. Create wires the shared helpers, builds the hosts, opens them
 * and returns the group; Dispose closes the hosts and then disposes the helpers it owns. The
 * remaining types plug into an endpoint's dispatcher: OnvifEndpointBehavior attaches
 * SoapParsingMessageInspector, which checks a WS-Security UsernameToken digest and nonce freshness
 * before an operation runs. The behavior can also install ActionOperationSelector and
 * EmptyActionMessageFilter, so requests whose action is empty or ends in a slash are routed by the
 * name of their first body element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Gardalor.Config;

public sealed class OnvifServiceHostGroup : IDisposable
{
	private const string AllInterfacesHost = "0.0.0.0";

	/// <summary>
	/// The shared helpers are built first because the host constructors take them. The group is
	/// opened before it is returned, and a host that fails to open is only logged, so the returned
	/// group may contain hosts that are not listening.
	/// </summary>
	public static OnvifServiceHostGroup Create(OnvifServerConfig workModeConfig)
	{
		var streamStatisticsUpdater = new StreamStatisticsUpdater(workModeConfig.RtChannelsController);
		var channelProvider = new OnvifChannelProvider(workModeConfig.ChannelsConfigReader, workModeConfig.RtChannelsController, workModeConfig.RtspSettings, workModeConfig.PlainOnvifPassword);
		var profileGenerator = new OnvifProfileGenerator(streamStatisticsUpdater, channelProvider);
		var eventDistributor = new OnvifEventDistributor(channelProvider, workModeConfig.RtChannelsController);
		var deviceServiceHost = CreateDeviceServiceHost(workModeConfig.PlainOnvifPassword, workModeConfig.ServerId, workModeConfig.HttpOnvifPort, workModeConfig.HttpsOnvifPort);
		var mediaServiceHost = CreateMediaServiceHost(workModeConfig.PlainOnvifPassword, workModeConfig.HttpOnvifPort, workModeConfig.HttpsOnvifPort, workModeConfig.ChannelsConfigReader, channelProvider, streamStatisticsUpdater, profileGenerator);
		var eventsServiceHost = CreateEventsServiceHost(workModeConfig.PlainOnvifPassword, workModeConfig.HttpOnvifPort, workModeConfig.HttpsOnvifPort, eventDistributor, workModeConfig.ChannelsConfigReader);
		var analyticsDeviceServiceHost = CreateAnalyticsDeviceServiceHost(workModeConfig.PlainOnvifPassword, workModeConfig.HttpOnvifPort, workModeConfig.HttpsOnvifPort, channelProvider, profileGenerator);
		var analyticsRuleServiceHost = CreateAnalyticsRuleServiceHost(workModeConfig.PlainOnvifPassword, workModeConfig.HttpOnvifPort, workModeConfig.HttpsOnvifPort);
		var receiverServiceHost = CreateReceiverServiceHost(workModeConfig.PlainOnvifPassword, workModeConfig.HttpOnvifPort, workModeConfig.HttpsOnvifPort, channelProvider, profileGenerator);
		// The order of this array sets the order in which the hosts are opened and closed.
		var hosts = new[]
					{
						deviceServiceHost, mediaServiceHost, eventsServiceHost, analyticsDeviceServiceHost,
						analyticsRuleServiceHost, receiverServiceHost
					};
		// Only these two helpers are disposed by the group. channelProvider and profileGenerator
		// are not listed here.
		var disposables = new IDisposable[] { streamStatisticsUpdater, eventDistributor };

		var server = new OnvifServiceHostGroup(hosts, disposables);
		server.StartOnvifServiceHosts();
		return server;
	}

	private readonly ServiceHost[] _serviceHosts;
	private readonly IDisposable[] _disposables;
	private bool _disposed;

	private OnvifServiceHostGroup(ServiceHost[] serviceHosts, IDisposable[] disposables)
	{
		_serviceHosts = serviceHosts;
		_disposables = disposables;
	}

	/// <summary>
	/// The _disposed flag makes a second call a no-op. Each host and each disposable is handled in
	/// its own try block, so one failure does not stop the rest from shutting down.
	/// </summary>
	public void Dispose()
	{
		if (_disposed)
		{
			return;
		}

		_disposed = true;

		foreach (var serviceHost in _serviceHosts)
		{
			try
			{
				serviceHost.Close();
			}
			catch (Exception e)
			{
				var name = serviceHost.Description.Name;
				OnvifLog.LogException(e, $"Error while closing ONVIF service - {name}");
				// Abort runs only after Close has thrown, so the host is torn down without a
				// graceful shutdown rather than left half-open.
				serviceHost.Abort();
			}
		}

		foreach (var disposable in _disposables)
		{
			try
			{
				disposable.Dispose();
			}
			catch (Exception e)
			{
				OnvifLog.LogException(e, "Error while disposing one of the ONVIF server disposables");
			}
		}
	}

	/// <summary>
	/// Every Create*Host method follows the same pattern. A service-specific path builder turns the
	/// HTTP and HTTPS base addresses into endpoint URLs, and these are passed to the factory with a
	/// service instance, its contract type, the password and a SOAP version.
	/// </summary>
	private static ServiceHost CreateDeviceServiceHost(string plainOnvifPassword, Guid serverGuid, int httpPort, int httpsPort)
	{
		var httpUrl = DeviceService.BuildDeviceServiceAddress(
			$"http://{AllInterfacesHost}:{httpPort}");
		var httpsUrl = DeviceService.BuildDeviceServiceAddress(
			$"https://{AllInterfacesHost}:{httpsPort}");
		return OnvifServiceHostFactory.CreateHost(
			new DeviceService(serverGuid),
			typeof(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.IDevice),
			httpUrl,
			httpsUrl,
			plainOnvifPassword,
			OnvifConstants.Soap12Version);
	}

	private static ServiceHost CreateMediaServiceHost(
		string plainOnvifPassword,
		int httpPort,
		int httpsPort,
		IChannelsConfigReader channelsConfigReader,
		OnvifChannelProvider rtspSpecificInfoProvider,
		StreamStatisticsUpdater streamStatisticsProvider,
		OnvifProfileGenerator onvifObjectsGenerator)
	{
		var httpUrl = OnvifMediaService.BuildMediaEndpoint(
			$"http://{AllInterfacesHost}:{httpPort}");
		var httpsUrl = OnvifMediaService.BuildMediaEndpoint(
			$"https://{AllInterfacesHost}:{httpsPort}");
		return OnvifServiceHostFactory.CreateHost(
			new OnvifMediaService(
				channelsConfigReader,
				rtspSpecificInfoProvider,
				streamStatisticsProvider,
				onvifObjectsGenerator),
			typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.IMedia),
			httpUrl,
			httpsUrl,
			plainOnvifPassword,
			OnvifConstants.Soap12Version);
	}

	private static ServiceHost CreateEventsServiceHost(
		string plainOnvifPassword,
		int httpPort,
		int httpsPort,
		OnvifEventDistributor onvifEventsDistributor,
		IChannelsConfigReader channelsConfigReader)
	{
		var httpUrl = OnvifEventProducer.AppendEventsPath(
			$"http://{AllInterfacesHost}:{httpPort}");
		var httpsUrl = OnvifEventProducer.AppendEventsPath(
			$"https://{AllInterfacesHost}:{httpsPort}");
		// Unlike the other hosts, the events host uses SOAP 1.2 with WS-Addressing 1.0. Its
		// producer also receives the password and both ports.
		return OnvifServiceHostFactory.CreateHost(
			new OnvifEventProducer(onvifEventsDistributor, channelsConfigReader, plainOnvifPassword, httpPort, httpsPort),
			typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.INotificationProducer),
			httpUrl,
			httpsUrl,
			plainOnvifPassword,
			OnvifConstants.Soap12WsAddressing10Version);
	}

	private static ServiceHost CreateAnalyticsDeviceServiceHost(
		string plainOnvifPassword,
		int httpPort,
		int httpsPort,
		OnvifChannelProvider rtspSpecificInfoProvider,
		OnvifProfileGenerator onvifObjectsGenerator)
	{
		var httpUrl = AnalyticsDeviceEndpoint.BuildServiceAddress(
			$"http://{AllInterfacesHost}:{httpPort}");
		var httpsUrl = AnalyticsDeviceEndpoint.BuildServiceAddress(
			$"https://{AllInterfacesHost}:{httpsPort}");
		return OnvifServiceHostFactory.CreateHost(
			new AnalyticsDeviceEndpoint(rtspSpecificInfoProvider, onvifObjectsGenerator),
			typeof(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.IAnalyticsDevicePort),
			httpUrl,
			httpsUrl,
			plainOnvifPassword,
			OnvifConstants.Soap12Version);
	}

	private static ServiceHost CreateAnalyticsRuleServiceHost(string plainOnvifPassword, int httpPort, int httpsPort)
	{
		var httpUrl = RuleEnginePortStub.BuildAnalyticsUrl(
			$"http://{AllInterfacesHost}:{httpPort}");
		var httpsUrl = RuleEnginePortStub.BuildAnalyticsUrl(
			$"https://{AllInterfacesHost}:{httpsPort}");
		// The rule engine host is the only one that receives no shared helpers.
		return OnvifServiceHostFactory.CreateHost(
			new RuleEnginePortStub(),
			typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Analytics.IRuleEnginePort),
			httpUrl,
			httpsUrl,
			plainOnvifPassword,
			OnvifConstants.Soap12Version);
	}

	private static ServiceHost CreateReceiverServiceHost(
		string plainOnvifPassword,
		int httpPort,
		int httpsPort,
		OnvifChannelProvider rtspSpecificInfoProvider,
		OnvifProfileGenerator onvifObjectsGenerator)
	{
		var httpUrl = ReceiverEndpoint.BuildServiceAddress(
			$"http://{AllInterfacesHost}:{httpPort}");
		var httpsUrl = ReceiverEndpoint.BuildServiceAddress(
			$"https://{AllInterfacesHost}:{httpsPort}");
		return OnvifServiceHostFactory.CreateHost(
			new ReceiverEndpoint(rtspSpecificInfoProvider, onvifObjectsGenerator),
			typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.IReceiverPort),
			httpUrl,
			httpsUrl,
			plainOnvifPassword,
			OnvifConstants.Soap12Version);
	}

	/// <summary>
	/// A failure to open one host is logged and the loop moves on, so the remaining hosts still
	/// start.
	/// </summary>
	private void StartOnvifServiceHosts()
	{
		foreach (var serviceHost in _serviceHosts)
		{
			try
			{
				serviceHost.Open();
			}
			catch (Exception e)
			{
				var name = serviceHost.Description.Name;
				OnvifLog.LogException(e, $"Error while starting ONVIF service - {name}");
			}
		}
	}
}

/// <summary>
/// Accepts every action the base filter accepts, plus any message whose Action header is null or
/// empty. The base filter would otherwise reject an empty-action request before
/// ActionOperationSelector could route it.
/// </summary>
internal class EmptyActionMessageFilter : ActionMessageFilter
{
	public EmptyActionMessageFilter(string[] actions) : base(actions)
	{
	}

	public override bool Match(Message m)
	{
		if (base.Match(m))
		{
			return true;
		}

		if (string.IsNullOrEmpty(m.Headers.Action))
		{
			return true;
		}

		return false;
	}

	public override bool Match(MessageBuffer mb)
	{
		// The buffer yields a fresh message for the check, so the buffer itself stays usable by
		// the caller.
		var message = mb.CreateMessage();
		return Match(message);
	}
}

/// <summary>
/// Returns the operation name taken from the Action header. For example, the action
/// ".../wsdl/GetProfiles" yields "GetProfiles". When the action is empty or ends in "/", the name
/// is taken from the first body element instead.
/// </summary>
internal class ActionOperationSelector : IDispatchOperationSelector
{
	public string SelectOperation(ref Message message)
	{
		if (string.IsNullOrEmpty(message.Headers.Action) || message.Headers.Action.EndsWith("/"))
		{
			// Reading the body consumes a message, so the request is buffered first. The ref
			// parameter is then replaced with a fresh copy that carries the derived action,
			// keeping it readable for dispatch.
			using (var buffer = message.CreateBufferedCopy(int.MaxValue))
			{
				var reader = buffer.CreateMessage().GetReaderAtBodyContents();
				if (string.IsNullOrEmpty(reader.NamespaceURI) || string.IsNullOrEmpty(reader.LocalName))
				{
					return string.Empty;
				}

				// If the body starts with GetProfiles in namespace "ns", the action becomes
				// "ns/GetProfiles" and "GetProfiles" is returned.
				var action = $"{reader.NamespaceURI}/{reader.LocalName}";
				message = buffer.CreateMessage();
				message.Headers.Action = action;
				return reader.LocalName;
			}
		}

		// If the action contains no slash, no operation name can be derived and the empty string
		// is returned.
		var slashIndex = message.Headers.Action.LastIndexOf("/", StringComparison.Ordinal);
		if (slashIndex == -1)
		{
			return string.Empty;
		}

		var startIndex = slashIndex + "/".Length;
		return message.Headers.Action.Substring(startIndex);
	}
}

internal static class OperationContextExtensions
{
	/// <summary>
	/// Schedules continuation to run after the current service call has finished, without the
	/// operation waiting for it. The handler unsubscribes itself before running, so it fires only
	/// once. Any exception from the continuation is logged at info level instead of escaping the
	/// event.
	/// </summary>
	public static void RunAfterOperationCompleted(this OperationContext context, Func<Task> continuation)
	{
		EventHandler completedHandler = null;
		completedHandler = async (sender, args) =>
		{
			try
			{
				context.OperationCompleted -= completedHandler;

				await continuation().ConfigureAwait(false);
			}
			catch (Exception e)
			{
				OnvifLog.LogInfoException(e, "Cannot execute task after completing service call processing");
			}
		};
		context.OperationCompleted += completedHandler;
	}
}

/// <summary>
/// Customises only the dispatch side of an endpoint; validation, binding parameters and client
/// behavior are left empty.
/// </summary>
internal class OnvifEndpointBehavior : IEndpointBehavior
{
	private readonly SoapParsingMessageInspector _messageInspector;
	private readonly bool _needWsSecurityUsernameCorrectAction;

	public OnvifEndpointBehavior(SoapParsingMessageInspector messageInspector, bool needWsSecurityUsernameCorrectAction)
	{
		_messageInspector = messageInspector;
		_needWsSecurityUsernameCorrectAction = needWsSecurityUsernameCorrectAction;
	}

	public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
	{
		// Every endpoint gets the authentication inspector and a ServiceErrorHandler, whatever the
		// flag is set to.
		endpointDispatcher.DispatchRuntime.MessageInspectors.Add(_messageInspector);

		var errorHandler = new ServiceErrorHandler();
		endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(errorHandler);

		if (!_needWsSecurityUsernameCorrectAction)
		{
			return;
		}

		// When the flag is set, the operation selector is always replaced. The contract filter is
		// replaced only when it is an ActionMessageFilter; any other filter type is left as it is.
		var operationSelector = new ActionOperationSelector();
		endpointDispatcher.DispatchRuntime.OperationSelector = operationSelector;

		var actionMessageFilter = endpointDispatcher.ContractFilter as ActionMessageFilter;
		if (actionMessageFilter == null)
		{
			return;
		}

		// The existing action list is copied into the new filter, so every action that matched
		// before still matches.
		var dirtyActions = actionMessageFilter.Actions.ToArray();
		endpointDispatcher.ContractFilter = new EmptyActionMessageFilter(dirtyActions);
	}

	public void Validate(ServiceEndpoint endpoint)
	{
	}

	public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
	{
	}

	public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
	{
	}
}

/// <summary>
/// Authenticates each incoming request against a WS-Security UsernameToken using a SHA-1 password
/// digest. SeenNonces is static, so every inspector instance shares one replay cache, and all
/// access to it goes through a lock.
/// </summary>
internal class SoapParsingMessageInspector : IDispatchMessageInspector
{
	private const string UsernameHeaderName = "Username";
	private const string PasswordHeaderName = "Password";
	private const string NonceHeaderName = "Nonce";
	private const string CreatedHeaderName = "Created";
	private static readonly Encoding UTF8InvariantCulture = Encoding.UTF8;
	/// <summary>
	/// The allowed clock skew applies in both directions around the current UTC time. The same
	/// value also sets how long a nonce is kept for replay checks.
	/// </summary>
	private static readonly TimeSpan NonceLifetime = TimeSpan.FromMinutes(5);
	private static readonly Dictionary<string, DateTime> SeenNonces = new Dictionary<string, DateTime>();

	/// <summary>
	/// Holds the UTF-8 bytes of the constructor argument. These bytes are appended last when the
	/// expected digest is rebuilt.
	/// </summary>
	private readonly byte[] _wsSecuritySha1PasswordDigestSalt;

	public SoapParsingMessageInspector(string wsSecuritySha1PasswordDigestSalt)
	{
		_wsSecuritySha1PasswordDigestSalt = UTF8InvariantCulture.GetBytes(wsSecuritySha1PasswordDigestSalt);
	}

	public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
	{
		// Keeps the original header collection, captured before request is replaced by its
		// buffered copy; the action and the Security header are read from this collection.
		var actionHeader = request.Headers;
		using (var buffer = request.CreateBufferedCopy(int.MaxValue))
		{
			var message = buffer.CreateMessage();
			request = message;
		}

		// Operations that DeviceService marks as unauthenticated skip all checks and need no
		// Security header.
		if (IsUnauthenticatedAction(actionHeader.Action))
		{
			return null;
		}

		var wsSecurityHeaderIndex = actionHeader.FindHeader(
			"Security",
			"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-" + "wssecurity-secext-1.0.xsd");
		if (wsSecurityHeaderIndex != -1)
		{
			using (StringWriter writer = new StringWriter())
			{
				using (XmlTextWriter xmlWriter = new XmlTextWriter(writer))
				{
					actionHeader.WriteHeader(wsSecurityHeaderIndex, xmlWriter);
					var securityHeader = writer.ToString();
					CheckWsSecurityHeader(securityHeader);
				}
			}

			// The header is removed from the replacement request only after all checks have
			// passed.
			request.Headers.RemoveAt(wsSecurityHeaderIndex);
		}
		else
		{
			throw new UnauthorizedAccessException("SOAP WS-Security header is missing");
		}

		return null;
	}

	public void BeforeSendReply(ref Message reply, object correlationState)
	{
	}

	/// <summary>
	/// Takes the text after the last slash, for example ".../wsdl/GetSystemDateAndTime" gives
	/// "GetSystemDateAndTime". An empty action, or one with no slash, returns false, so that
	/// request must authenticate.
	/// </summary>
	private static bool IsUnauthenticatedAction(string rawAction)
	{
		if (string.IsNullOrEmpty(rawAction))
		{
			return false;
		}

		var lastSlashIndex = rawAction.LastIndexOf("/", StringComparison.Ordinal);
		if (lastSlashIndex == -1)
		{
			return false;
		}

		var startIndex = lastSlashIndex + "/".Length;
		return DeviceService.IsUnauthenticatedOperation(rawAction.Substring(startIndex));
	}

	private static string GetSecurityHeaderElementValue(
		IEnumerable<XElement> headers,
		string elementName)
	{
		// Matches by local name only, ignoring namespaces, and takes the first descendant with
		// that name. A missing element throws, but an empty element returns "".
		var headerElement = headers.FirstOrDefault(header => header.Name.LocalName == elementName)?.Value;
		if (headerElement == null)
		{
			throw new UnauthorizedAccessException($"Missing WS-Security header element - {elementName}");
		}

		return headerElement;
	}

	/// <summary>
	/// The checks run in order: username, then digest, then freshness. Because IsFreshNonce records
	/// the nonce, a request with a wrong password never uses up its nonce.
	/// </summary>
	private void CheckWsSecurityHeader(string xmlString)
	{
		// Descendants covers all nesting levels, so elements inside UsernameToken are found
		// without knowing their path.
		var doc = XDocument.Parse(xmlString);
		var allHeaders = doc.Descendants().ToList();
		if (GetSecurityHeaderElementValue(allHeaders, UsernameHeaderName) != "onvif")
		{
			throw new UnauthorizedAccessException("Incorrect login");
		}

		var passwordDigest = GetSecurityHeaderElementValue(allHeaders, PasswordHeaderName);
		var nonce = GetSecurityHeaderElementValue(allHeaders, NonceHeaderName);
		var creationTimestamp = GetSecurityHeaderElementValue(allHeaders, CreatedHeaderName);
		if (!CheckPasswordDigest(nonce, creationTimestamp, passwordDigest))
		{
			throw new UnauthorizedAccessException("Incorrect password");
		}

		if (!IsFreshNonce(nonce, creationTimestamp))
		{
			throw new UnauthorizedAccessException("Expired or replayed WS-Security header");
		}
	}

	/// <summary>
	/// Created must lie within five minutes of now. With now at 12:00:00, 11:54:00 is rejected and
	/// 12:04:59 is accepted. Expired entries are then pruned, and an exact repeat of a nonce string
	/// is rejected. A malformed timestamp makes XmlConvert throw.
	/// </summary>
	private static bool IsFreshNonce(string nonce, string creationTimestamp)
	{
		var now = DateTime.UtcNow;
		var created = XmlConvert.ToDateTime(creationTimestamp, XmlDateTimeSerializationMode.Utc);
		if (created < now - NonceLifetime || created > now + NonceLifetime)
		{
			return false;
		}

		lock (SeenNonces)
		{
			foreach (var expiredNonce in SeenNonces.Where(seen => seen.Value < now - NonceLifetime).Select(seen => seen.Key).ToList())
			{
				SeenNonces.Remove(expiredNonce);
			}

			if (SeenNonces.ContainsKey(nonce))
			{
				return false;
			}

			// The Created time is stored, not the time of receipt, so an entry expires five
			// minutes after its own Created value.
			SeenNonces.Add(nonce, created);
			return true;
		}
	}

	/// <summary>
	/// The expected digest is Base64(SHA1(nonce bytes + UTF-8 Created text + password bytes)).
	/// Nonce must be valid Base64 or Convert throws. The comparison ignores case.
	/// </summary>
	private bool CheckPasswordDigest(string nonce, string creationTimestamp, string passwordDigest)
	{
		var nonceBytes = Convert.FromBase64String(nonce);
		var creationTimestampBytes = UTF8InvariantCulture.GetBytes(creationTimestamp);

		var testDigestBase64 = CreateNewWsSecurityPasswordDigest(nonceBytes, creationTimestampBytes);

		return testDigestBase64.Equals(passwordDigest, StringComparison.OrdinalIgnoreCase);
	}

	private string CreateNewWsSecurityPasswordDigest(byte[] nonceBytes, byte[] creationDateBytes)
	{
		// For a 16-byte nonce, a 20-character Created string and an 8-byte password, the buffer is
		// 44 bytes. The nonce fills 0–15, Created fills 16–35 and the password fills 36–43.
		var inputBufferLength = nonceBytes.Length + creationDateBytes.Length +
								_wsSecuritySha1PasswordDigestSalt.Length;
		var inputBuffer = new byte[inputBufferLength];

		var bufferOffset = 0;
		Buffer.BlockCopy(nonceBytes, 0, inputBuffer, bufferOffset, nonceBytes.Length);
		bufferOffset += nonceBytes.Length;
		Buffer.BlockCopy(creationDateBytes, 0, inputBuffer, bufferOffset, creationDateBytes.Length);
		bufferOffset += creationDateBytes.Length;
		Buffer.BlockCopy(
			_wsSecuritySha1PasswordDigestSalt,
			0,
			inputBuffer,
			bufferOffset,
			_wsSecuritySha1PasswordDigestSalt.Length);

		using (var sha1 = new SHA1Managed())
		{
			return Convert.ToBase64String(sha1.ComputeHash(inputBuffer));
		}
	}
}
