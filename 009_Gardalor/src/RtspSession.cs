/*
 * Serves one client connection as RTSP, either directly or tunnelled over HTTP. Run decodes the
 * first bytes from the net client and classifies the command. A POST relays base64 bodies into a
 * named channel. Anything else opens a message channel and loops: each request goes to
 * RtspRequestHandler and the serialized response is sent back. The loop runs until the handler
 * terminates the session, the client gets banned, or Dispose sets the flag it checks. Once the
 * handler answers StartFramesSending, its follow-up reader is kept and is disposed when Run
 * leaves.
 */
using System;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Requests;

internal class RtspSession : IDisposable
{
	private readonly IBytesPool _netClient;
	private readonly IRequestSession _mediaSourceInfoProvider;
	private readonly IMessageChannelFactory _textMessagersProvider;
	private readonly IBytesMemoryManager _bytesMemoryManager;
	private readonly AntifloodService _antiflood;
	private readonly int _readSegmentsLimit;
	private volatile bool _disposed;
	private RtspRequestHandler _requestHandler;

	public RtspSession(RtspRequestParams requestParams)
	{
		if (requestParams.NetClient == null)
		{
			throw new ArgumentNullException("netClient");
		}
		if (requestParams.MediaSourceInfoProvider == null)
		{
			throw new ArgumentNullException("mediaSourceInfoProvider");
		}
		if (requestParams.TextMessagersProvider == null)
		{
			throw new ArgumentNullException("textMessagersProvider");
		}
		if (requestParams.TextMessagersProvider == null)
		{
			throw new ArgumentNullException("bytesMemoryManager");
		}
		_netClient = requestParams.NetClient;
		_mediaSourceInfoProvider = requestParams.MediaSourceInfoProvider;
		_textMessagersProvider = requestParams.TextMessagersProvider;
		_bytesMemoryManager = requestParams.BytesMemoryManager;
		_antiflood = requestParams.Antiflood;
		_readSegmentsLimit = requestParams.ReadSegmentsLimit;
	}

	/// <summary>
	/// Dispose only sets the flag; loops in Run and RunHttpPostTunnel see it on their next pass, so
	/// this method alone does not interrupt a blocked ReceiveMessage.
	/// </summary>
	public void Dispose()
	{
		try
		{
			if (_disposed)
			{
				return;
			}
			_disposed = true;
		}
		catch (Exception ex)
		{
			RtspLog.WriteExceptionInfo(ex, "Rtsp(675)");
		}
	}

	public void Run()
	{
		if (_antiflood.IsBanned(_netClient.RemoteAddress))
		{
			return;
		}
		string request;
		CommandTypes commandType;
		// The first request is decoded as UTF-8 from one rented buffer, which the using block
		// releases before parsing.
		using (Gardalor.IReferencedBytes bytes = _netClient.Rent(_bytesMemoryManager))
		{
			request = System.Text.Encoding.UTF8.GetString(bytes.Buffer, bytes.Offset, bytes.Length);
		}
		commandType = RtspRequest.GetCommandType(request);
		if (commandType == CommandTypes.Unknown)
		{
			throw new Gardalor.ClientServer.Rtsp.Exceptions.RtspException("Can't parse Unknown command: " + request);
		}
		RtspLog.WriteDebug("First request: " + request);
		// A POST is the upstream half of an HTTP tunnel; Run ends when RunHttpPostTunnel returns.
		if (commandType == CommandTypes.HttpPost)
		{
			RunHttpPostTunnel(_textMessagersProvider, request);
			return;
		}
		using (IMessageChannel channel = CreateTextMessager(_textMessagersProvider, ref request, ref commandType))
		{
			_requestHandler = new RtspRequestHandler(_bytesMemoryManager, _mediaSourceInfoProvider);
			bool receivingData = false;
			IByteStreamReader reader = null;
			try
			{
				while (!_disposed)
				{
					// Before streaming starts every message is handled; afterwards only messages
					// carrying an RTSP version reach the handler.
					if (!receivingData || RtspRequest.HasRtspVersion(request))
					{
						ResponseDecision decision = _requestHandler.HandleRequest(request);
						string responseText = decision.Response.Serialize();
						channel.SendMessage(responseText);
						if (decision.Action == Gardalor.ClientServer.Rtsp.Responses.Action.StartFramesSending)
						{
							reader = decision.FollowUp;
							receivingData = true;
						}
						if (decision.Action == Gardalor.ClientServer.Rtsp.Responses.Action.TerminateSession)
						{
							return;
						}
						// Each unauthorized answer counts as an antiflood failure; when that bans
						// the address, the session ends after the response has already gone out.
						if (decision.HandlingResult == Gardalor.ClientServer.Rtsp.Responses.HandlingResult.ClientUnauthorized)
						{
							_antiflood.RegisterFailure(_netClient.RemoteAddress, "RTSP auth fail");
							if (_antiflood.IsBanned(_netClient.RemoteAddress))
							{
								RtspLog.WriteDebug(string.Format("Client {0} was banned.", _netClient.RemoteAddress));
								return;
							}
						}
					}
					// While frames are being sent and the channel reports not open, segments are
					// read with _readSegmentsLimit and each is returned to the net client.
					while (receivingData && !channel.IsOpen)
					{
						using (Gardalor.ReferencedEnumerable<Gardalor.IReferencedBytes> segments = reader.ReadSegments(_readSegmentsLimit))
						{
							foreach (Gardalor.IReferencedBytes segment in segments)
							{
								_netClient.Return(segment);
							}
						}
					}
					request = channel.ReceiveMessage();
					RtspLog.WriteDebug("Additional request: " + request);
				}
			}
			finally
			{
				// The follow-up reader is owned by Run and disposed on every exit, including
				// returns and exceptions.
				if (reader != null)
				{
					reader.Dispose();
				}
			}
		}
	}

	/// <summary>
	/// For an HTTP GET, a named channel is created from its session cookie, the tunnel response is
	/// sent, and the first RTSP request is read from that channel, replacing request and
	/// commandType through ref. Otherwise a plain channel is created. On failure the partly built
	/// channel is disposed before rethrowing.
	/// </summary>
	private IMessageChannel CreateTextMessager(IMessageChannelFactory factory, ref string request, ref CommandTypes commandType)
	{
		IMessageChannel channel = null;
		try
		{
			if (commandType == CommandTypes.HttpGet)
			{
				HttpGetRequest getRequest = HttpGetRequest.Parse(request);
				if (getRequest == null)
				{
					throw new Gardalor.ClientServer.Rtsp.Exceptions.RtspException("Can't parse HttpGet command");
				}
				HttpTunnelResponse response = getRequest.CreateResponse();
				channel = factory.CreateNamedChannel(_netClient, _bytesMemoryManager, getRequest.SessionCookie);
				channel.SendMessage(response.Serialize());
				request = channel.ReceiveMessage();
				commandType = RtspRequest.GetCommandType(request);
			}
			else
			{
				channel = factory.CreateChannel(_netClient, _bytesMemoryManager);
			}
		}
		catch (Gardalor.ClientServer.Rtsp.Exceptions.RtspException)
		{
			if (channel != null)
			{
				channel.Dispose();
			}
			throw;
		}
		catch (Exception ex)
		{
			RtspLog.WriteExceptionDebug(ex, "Rtsp -> CreateTextMessager");
			if (channel != null)
			{
				channel.Dispose();
			}
			throw;
		}
		return channel;
	}

	/// <summary>
	/// Opens the named channel for the POST's session cookie and takes the base64 body from the
	/// POST, or from the next message when the body is empty. Each decoded UTF-8 text is sent into
	/// the channel and the next base64 message is read, until disposal.
	/// </summary>
	private void RunHttpPostTunnel(IMessageChannelFactory factory, string request)
	{
		HttpPostRequest postRequest = HttpPostRequest.Parse(request);
		if (postRequest == null)
		{
			throw new Gardalor.ClientServer.Rtsp.Exceptions.RtspException("Can't parse HttpPost command.");
		}
		using (IMessageChannel channel = factory.OpenNamedChannel(_netClient, _bytesMemoryManager, postRequest.SessionCookie))
		{
			string content = postRequest.Base64Data;
			if (string.IsNullOrEmpty(content))
			{
				RtspLog.WriteDebug("Base64 Request before");
				content = channel.ReceiveMessage();
			}
			if (string.IsNullOrEmpty(content))
			{
				throw new Gardalor.ClientServer.Rtsp.Exceptions.RtspException("Can't parse HttpPost command : not found base64 content.");
			}
			while (!_disposed)
			{
				// Convert.FromBase64String throws FormatException on malformed input, which ends
				// the tunnel loop.
				byte[] data = Convert.FromBase64String(content);
				string decodedRequest = System.Text.Encoding.UTF8.GetString(data);
				channel.SendMessage(decodedRequest);
				content = channel.ReceiveMessage();
			}
		}
	}
}
