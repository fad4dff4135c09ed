/*
 * Shared base for PTZ request processors: it validates the request parameters, resolves the
 * channel's configuration into SecChannel, and proxies requests whose channel is not hosted
 * locally to the owning server. Each check writes its own error response before returning false.
 */
using Gardalor.ClientServer.RawProcessors;
using Gardalor.Config;

internal abstract class PtzProcessorBase : RequestProcessorBase
{
	private readonly PlatformServicesProvider _platformServicesProvider;
	private readonly ServerProvidingService _serverProvidingService;
	/// <summary>
	/// Time limit handed to RequestForwarder when a request is proxied.
	/// </summary>
	protected int RequestTimeout = 15000;

	public PtzProcessorBase(PlatformServicesProvider platformServicesProvider, RequestValidator requestValidator, IAuthorizator authorizator, ServerProvidingService serverProvidingService, IChannelsConfigReader channelsConfigReader)
		: base(requestValidator, authorizator, channelsConfigReader)
	{
		_platformServicesProvider = platformServicesProvider;
		_serverProvidingService = serverProvidingService;
	}

	protected override bool ValidateChannel()
	{
		try
		{
			// A ParameterParseException from parameter validation becomes the error response text,
			// and the channel lookup is skipped.
			RequestParameterParser.Validate(HttpRequestFilePartParameters);
		}
		catch (ParameterParseException ex)
		{
			WriteError(ex.Message);
			return false;
		}

		// The config is read fresh for each request; SecChannel stays set for later checks such as
		// IsPTZ.
		SecChannel = _serverProvidingService.ConfigProvider.GetConfig().ChannelsConfig.GetChannel(ChannelId);
		if (SecChannel == null)
		{
			WriteError("Channel is not found");
			return false;
		}

		if (SecChannel.IsDisabled)
		{
			WriteError("Channel is disabled. Check your configuration");
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns true when the request was handled by forwarding it, meaning the caller must not
	/// process it further.
	/// </summary>
	protected bool ForwardToServer()
	{
		if (ChannelSupport.IsLocalChannel(ChannelId))
			return false;

		// Finds the server that owns the channel in the current configuration and forwards the
		// whole HTTP context there.
		string serverUrl = _serverProvidingService.ConfigProvider.GetConfig().GetServerByChannel(ChannelId).GetServerUrl();
		ProxyClient proxyClient = _platformServicesProvider.GetProxyClient();
		RequestForwarder.Forward(HttpContext, proxyClient, serverUrl, RequestTimeout);
		return true;
	}
}
