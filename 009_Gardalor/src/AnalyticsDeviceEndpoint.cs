/// <summary>
/// Serves the read side of an ONVIF analytics device service over the channels that
/// OnvifChannelProvider reports as ONVIF compatible, turning each request into calls on
/// OnvifProfileGenerator. Engines and engine controls are keyed by an analytic Guid whose text form
/// is the token. Engine inputs are keyed by a StreamToken that names a channel and its analysis
/// stream. List calls fetch ids or channels from the provider on every request and map each entry
/// through the generator, so no state is kept between calls. Create, set and delete operations
/// throw NotSupportedException.
/// </summary>
internal class AnalyticsDeviceEndpoint : Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.IAnalyticsDevicePort
{
	/// <summary>
	/// Source of the channel list and of stream URIs; it is queried again on every request.
	/// </summary>
	private readonly OnvifChannelProvider channelProvider;

	/// <summary>
	/// Builds every ONVIF data object that the get calls return.
	/// </summary>
	private readonly OnvifProfileGenerator profileGenerator;

	public AnalyticsDeviceEndpoint(OnvifChannelProvider channelProvider, OnvifProfileGenerator profileGenerator)
	{
		this.channelProvider = channelProvider;
		this.profileGenerator = profileGenerator;
	}

	/// <summary>
	/// Appends the fixed path to the base with no separator, so a base of X gives
	/// X/onvif/analytics_device; a base that ends in a slash yields a doubled slash.
	/// </summary>
	public static string BuildServiceAddress(string baseAddress)
	{
		return string.Format("{0}{1}", baseAddress, "/onvif/analytics_device");
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.AnalyticsEngineControl GetAnalyticsEngineControl(string configurationToken)
	{
		// The token must be the analytic Guid as text, the same value GetAnalyticIds passes to the
		// list call, so tokens from GetAnalyticsEngineControls parse back here.
		if (!System.Guid.TryParse(configurationToken, out var analyticId))
		{
			throw new System.ArgumentException($"Unexpected analytic engine control token - {configurationToken}");
		}
		return profileGenerator.GenerateAnalyticsEngineControl(analyticId);
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsEngineControlsResponse GetAnalyticsEngineControls(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsEngineControlsRequest request)
	{
		// Builds one control per id from GetAnalyticIds, in its order; with no channels the
		// response holds an empty array.
		return new Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsEngineControlsResponse(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(GetAnalyticIds(), (System.Guid analyticId) => profileGenerator.GenerateAnalyticsEngineControl(analyticId))));
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.AnalyticsEngine GetAnalyticsEngine(string configurationToken)
	{
		// Engine tokens use the same Guid form as control tokens; anything that does not parse is
		// rejected before the generator is called.
		if (!System.Guid.TryParse(configurationToken, out var analyticId))
		{
			throw new System.ArgumentException($"Unexpected analytic engine token - {configurationToken}");
		}
		return profileGenerator.GenerateAnalyticsEngine(analyticId);
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsEnginesResponse GetAnalyticsEngines(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsEnginesRequest request)
	{
		return new Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsEnginesResponse(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(GetAnalyticIds(), (System.Guid analyticId) => profileGenerator.GenerateAnalyticsEngine(analyticId))));
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.AnalyticsEngineInput GetAnalyticsEngineInput(string configurationToken)
	{
		// The parsed token supplies the channel id for the lookup below, and the whole token,
		// stream type included, goes to the generator as parsed.
		StreamToken internalToken = StreamToken.Parse(configurationToken);
		// First throws InvalidOperationException when no ONVIF-compatible channel has that id, for
		// example one that no longer exists after the token was listed.
		Gardalor.Config.SecChannel secChannel = System.Linq.Enumerable.First(channelProvider.GetOnvifCompatibleSecChannels(), (Gardalor.Config.SecChannel ch) => ch.Id == internalToken.ChannelId);
		return profileGenerator.GenerateAnalyticsEngineInput(secChannel, internalToken);
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsEngineInputsResponse GetAnalyticsEngineInputs(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsEngineInputsRequest request)
	{
		System.Collections.Generic.List<Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.AnalyticsEngineInput> inputs = new System.Collections.Generic.List<Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.AnalyticsEngineInput>();
		// Only channels with at least one attached analytic or with the face detector enabled
		// count as inputs; a channel with neither is left out.
		foreach (Gardalor.Config.SecChannel channel in System.Linq.Enumerable.Where(channelProvider.GetOnvifCompatibleSecChannels(), (Gardalor.Config.SecChannel ch) => ch.AttachedAnalysts.Count != 0 || ch.IsFaceDetectorEnabled))
		{
			// Pairs the channel with its analysis stream type, giving the same token shape that
			// GetAnalyticsEngineInput parses back.
			StreamToken internalToken = new StreamToken(channel.Id, channel.AnalyseStreamType);
			Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.AnalyticsEngineInput input = profileGenerator.GenerateAnalyticsEngineInput(channel, internalToken);
			inputs.Add(input);
		}
		return new Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsEngineInputsResponse(inputs.ToArray());
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsDeviceStreamUriResponse GetAnalyticsDeviceStreamUri(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsDeviceStreamUriRequest request)
	{
		Gardalor.ClientServer.Onvif.ServiceReferences.Media.StreamSetup streamSetup = request.StreamSetup;
		// With no StreamSetup or no Transport, the null-conditional comparisons are false and the
		// request goes on; only multicast streams or UDP transport are refused.
		if (streamSetup?.Stream == Gardalor.ClientServer.Onvif.ServiceReferences.Media.StreamType.RTPMulticast || streamSetup?.Transport?.Protocol == Gardalor.ClientServer.Onvif.ServiceReferences.Media.TransportProtocol.UDP)
		{
			throw new System.ArgumentException("Requested RTSP stream parameters not supported");
		}
		if (!System.Guid.TryParse(request.AnalyticsEngineControlToken, out var analyticId))
		{
			throw new System.ArgumentException($"Unexpected analytic engine control token - {request.AnalyticsEngineControlToken}");
		}
		// The first channel on which the analytic is enabled supplies the stream, so when several
		// channels share one analytic the later ones are never chosen; no match makes First throw.
		Gardalor.Config.SecChannel ch = System.Linq.Enumerable.First(channelProvider.GetOnvifCompatibleSecChannels(), (Gardalor.Config.SecChannel channel) => AnalyticExtensions.IsAnalyticOnChannelEnabled(channel, analyticId));
		// Takes the host from the address the incoming message was sent to, so the stream URI
		// names the same host the client used.
		string host = System.ServiceModel.OperationContext.Current.IncomingMessageProperties.Via.Host;
		StreamToken internalToken = new StreamToken(ch.Id, ch.AnalyseStreamType);
		return new Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.GetAnalyticsDeviceStreamUriResponse(channelProvider.GetStreamUri(host, internalToken));
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.VideoAnalyticsConfiguration GetVideoAnalyticsConfiguration(string configurationToken)
	{
		return profileGenerator.GenerateVideoAnalyticsConfiguration(configurationToken);
	}

	/// <summary>
	/// Returns the distinct analytics attached to any ONVIF-compatible channel, then adds
	/// OnvifConstants.OnvifServiceId once if any channel has face detection on; for example,
	/// channels with {a, b} and {b}, one with face detection, give a, b, OnvifServiceId.
	/// </summary>
	private System.Collections.Generic.IEnumerable<System.Guid> GetAnalyticIds()
	{
		// Materialized so the provider is queried once and the same list serves both the
		// SelectMany and the Any check.
		System.Collections.Generic.List<Gardalor.Config.SecChannel> source = System.Linq.Enumerable.ToList(channelProvider.GetOnvifCompatibleSecChannels());
		System.Collections.Generic.List<System.Guid> analyticIds = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.SelectMany(source, (Gardalor.Config.SecChannel ch) => ch.AttachedAnalysts)));
		if (System.Linq.Enumerable.Any(source, (Gardalor.Config.SecChannel channel) => channel.IsFaceDetectorEnabled))
		{
			analyticIds.Add(OnvifConstants.OnvifServiceId);
		}
		return analyticIds;
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.Capabilities GetServiceCapabilities()
	{
		throw new System.NotSupportedException();
	}

	public void DeleteAnalyticsEngineControl(string configurationToken)
	{
		throw new System.NotSupportedException();
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.CreateAnalyticsEngineControlResponse CreateAnalyticsEngineControl(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.CreateAnalyticsEngineControlRequest request)
	{
		throw new System.NotSupportedException();
	}

	public void SetAnalyticsEngineControl(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.AnalyticsEngineControl configuration, bool forcePersistence)
	{
		throw new System.NotSupportedException();
	}

	public void SetVideoAnalyticsConfiguration(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.VideoAnalyticsConfiguration configuration, bool forcePersistence)
	{
		throw new System.NotSupportedException();
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.CreateAnalyticsEngineInputsResponse CreateAnalyticsEngineInputs(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.CreateAnalyticsEngineInputsRequest request)
	{
		throw new System.NotSupportedException();
	}

	public void SetAnalyticsEngineInput(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.AnalyticsEngineInput configuration, bool forcePersistence)
	{
		throw new System.NotSupportedException();
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.DeleteAnalyticsEngineInputsResponse DeleteAnalyticsEngineInputs(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.DeleteAnalyticsEngineInputsRequest request)
	{
		throw new System.NotSupportedException();
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.AnalyticsStateInformation GetAnalyticsState(string analyticsEngineControlToken)
	{
		throw new System.NotSupportedException();
	}
}
