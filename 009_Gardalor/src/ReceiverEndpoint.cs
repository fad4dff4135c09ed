/// <summary>
/// Exposes the streams of ONVIF-compatible channels as read-only ONVIF receivers, with
/// OnvifProfileGenerator building each receiver from the request's host and a StreamToken of
/// channel id and stream type. GetReceivers walks the channels on every call, while GetReceiver
/// rebuilds one receiver directly from a parsed token. Create, configure, delete, mode and state
/// operations throw NotSupportedException.
/// </summary>
internal class ReceiverEndpoint : Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.IReceiverPort
{
	private readonly OnvifChannelProvider channelProvider;

	private readonly OnvifProfileGenerator profileGenerator;

	public ReceiverEndpoint(OnvifChannelProvider channelProvider, OnvifProfileGenerator profileGenerator)
	{
		this.channelProvider = channelProvider;
		this.profileGenerator = profileGenerator;
	}

	public static string BuildServiceAddress(string baseAddress)
	{
		// Plain concatenation: a base of X gives X/onvif/receiver, with no separator added.
		return string.Format("{0}{1}", baseAddress, "/onvif/receiver");
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.GetReceiversResponse GetReceivers(Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.GetReceiversRequest request)
	{
		// Host from the address the message was sent to, shared by every receiver built in this
		// call.
		string host = System.ServiceModel.OperationContext.Current.IncomingMessageProperties.Via.Host;
		System.Collections.Generic.List<Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.Receiver> receivers = new System.Collections.Generic.List<Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.Receiver>();
		foreach (Gardalor.Config.SecChannel onvifCompatibleSecChannel in channelProvider.GetOnvifCompatibleSecChannels())
		{
			Gardalor.RealTimeFrameProviding.SubStreamParameters mainStreamSettings = onvifCompatibleSecChannel.MainStreamSettings;
			// The main stream is offered only when the provider can distribute its format.
			if (channelProvider.IsVideoStreamFormatDistributionSupported(mainStreamSettings.StreamFormat))
			{
				StreamToken internalToken = new StreamToken(onvifCompatibleSecChannel.Id, mainStreamSettings.StreamType);
				Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.Receiver receiver = profileGenerator.GenerateReceiver(host, internalToken);
				receivers.Add(receiver);
			}
			// Main and alternative streams are checked separately, so a channel yields zero, one
			// or two receivers, and an unsupported main stream does not hide a supported
			// alternative stream.
			if (onvifCompatibleSecChannel.UseAlternativeStream)
			{
				Gardalor.RealTimeFrameProviding.SubStreamParameters alternativeStreamSettings = onvifCompatibleSecChannel.AlternativeStreamSettings;
				if (channelProvider.IsVideoStreamFormatDistributionSupported(alternativeStreamSettings.StreamFormat))
				{
					// Same channel id as the main receiver, but with the alternative stream's
					// type.
					StreamToken internalToken = new StreamToken(onvifCompatibleSecChannel.Id, alternativeStreamSettings.StreamType);
					Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.Receiver receiver = profileGenerator.GenerateReceiver(host, internalToken);
					receivers.Add(receiver);
				}
			}
		}
		return new Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.GetReceiversResponse(receivers.ToArray());
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.Receiver GetReceiver(string receiverToken)
	{
		string host = System.ServiceModel.OperationContext.Current.IncomingMessageProperties.Via.Host;
		// The parsed token goes straight to the generator with no channel lookup or format check,
		// unlike GetReceivers, which filters by format.
		StreamToken internalToken = StreamToken.Parse(receiverToken);
		return profileGenerator.GenerateReceiver(host, internalToken);
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.Capabilities GetServiceCapabilities()
	{
		throw new System.NotSupportedException();
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.Receiver CreateReceiver(Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.ReceiverConfiguration configuration)
	{
		throw new System.NotSupportedException();
	}

	public void DeleteReceiver(string receiverToken)
	{
		throw new System.NotSupportedException();
	}

	public void ConfigureReceiver(string receiverToken, Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.ReceiverConfiguration configuration)
	{
		throw new System.NotSupportedException();
	}

	public void SetReceiverMode(string receiverToken, Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.ReceiverMode mode)
	{
		throw new System.NotSupportedException();
	}

	public Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.ReceiverStateInformation GetReceiverState(string receiverToken)
	{
		throw new System.NotSupportedException();
	}
}
