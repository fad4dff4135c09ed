/*
 * Keeps a TCP session open to a counting device on a fixed port, reconnects after failures, and
 * turns '!'-terminated, '#'-separated text messages into events. The constructor starts a
 * long-running loop that connects and queues an authorization message ahead of any pending
 * commands. The loop then repeats one cycle: flush the outgoing queue and read one buffer of
 * input. Public setters only queue encoded commands under a lock on the queue, and the loop thread
 * does every socket write. Socket and IO failures close the connection and wait before retrying,
 * while other errors retry after 20 ms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PeopleCounting3D.Common;

sealed class DeviceClient : IDisposable
{
	/// <summary>
	/// Serves both as the pause before a reconnect attempt and as the TCP ReceiveTimeout, so a
	/// device that stays silent for 18 s makes Read throw IOException, which leads to a reconnect.
	/// </summary>
	const Int32 reconnectTimeoutMs = 18000;
	const Int32 bufferSize = 64556;
	const Int32 commandPort = 12345;

	/// <summary>
	/// Raised when the device sends counter data
	/// </summary>
	public event Action<OccupancyUpdate> OccupancyUpdated;
	/// <summary>
	/// Raised when the device sends object tracking data
	/// </summary>
	public event Action<IReadOnlyList<Trajectory>, IReadOnlyList<Contour>> TrajectoriesUpdated;
	/// <summary>
	/// Raised when the device sends its channel settings
	/// </summary>
	public event Action<ChannelSpecificSettings> SettingsReceived;
	/// <summary>
	/// Raised after a connection to the device has been established
	/// </summary>
	public event Action Connected;
	/// <summary>
	/// Raised before the connection to the device is closed
	/// </summary>
	public event Action Disconnecting;
	/// <summary>
	/// Raised when the device sends a ping
	/// </summary>
	public event Action PingReceived;
	/// <summary>
	/// Raised when the device sends a device message
	/// </summary>
	public event Action<ChannelLayout> DeviceMessageReceived;
	/// <summary>
	/// Raised when the device sends a status code
	/// </summary>
	public event Action<Int16> StatusCodeReceived;
	bool IsConnected { get { return perseeTcp != null && perseeTcp.Connected; } }

	readonly Queue<String> outgoingMessages;
	readonly Byte[] incomingDataBuffer;
	readonly Byte[] connectionReadbackBuffer;
	readonly CommandEncoder protocolAdapter;
	readonly MessageParser serverProtocol;
	readonly ChannelSpecificSettings settingsToApply;
	TcpClient perseeTcp;
	NetworkStream perseeStream;
	readonly String perseeAddress;
	volatile String authenticate;
	readonly CancellationTokenSource cancellationTokenSource;
	/// <summary>
	/// Remembered so that Connect can send the counting state again after every reconnect.
	/// </summary>
	Boolean enabled;
	/// <summary>
	/// Holds the text after the last '!' of earlier reads, and is cleared on each connect so
	/// fragments from an old session are never joined to new data.
	/// </summary>
	String pendingIncoming = String.Empty;

	public DeviceClient(String deviceAddress, ChannelSpecificSettings s, String a)
	{
		// create buffers
		this.outgoingMessages = new Queue<String>();
		this.incomingDataBuffer = new Byte[DeviceClient.bufferSize];
		this.connectionReadbackBuffer = new Byte[1];

		// create encoder and parser
		this.protocolAdapter = new CommandEncoder();
		this.serverProtocol = new MessageParser();

		// save settings and server info
		this.perseeAddress = deviceAddress;
		this.settingsToApply = s;
		this.authenticate = a;

		this.cancellationTokenSource = new CancellationTokenSource();
		Task.Factory.StartNew(() => this.ConnectionLoopAsync(this.cancellationTokenSource.Token), this.cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
	}

	#region Public interface
	/// <summary>
	/// The flag is stored first because EnqueueCountingState encodes this.enabled; the command is
	/// written on the next loop cycle, or after authorization if the client is disconnected.
	/// </summary>
	public void SetBroadcastEnabled(Boolean v)
	{
		this.enabled = v;
		this.EnqueueCountingState();
	}

	/// <summary>
	/// True queues an erase-counters command followed by an edit-event command with true; false
	/// queues only the edit-event command with false.
	/// </summary>
	public void SetRecordingState(Boolean v)
	{
		this.EnqueueEraseSequence(v);
	}

	/// <summary>
	/// Only cancels the token; the loop sees it at its next check, which a blocking Read can delay
	/// by up to the receive timeout.
	/// </summary>
	public void Dispose()
	{
		this.cancellationTokenSource.Cancel();
	}
	#endregion

	#region Connection loop
	async Task ConnectionLoopAsync(CancellationToken cancelToken)
	{
		while (!cancelToken.IsCancellationRequested)
		{
			try
			{
				// After a successful Connect, continue re-checks cancellation and the connection
				// state before the first read.
				if (this.IsConnected == false)
				{
					this.Connect();
					continue;
				}

				// Catches a peer that has closed the connection before the cycle blocks in Read.
				this.ThrowIfConnectionDown();

				// Started before the blocking Read so that queued commands, including the
				// authorization, are sent without waiting for the device to send something first;
				// it is awaited only after the received data has been handled.
				Task enqueueOutgoingTask = this.EnqueueOutgoingMessagesAsync(cancelToken);
				Int32 receivedCount = this.perseeStream.Read(this.incomingDataBuffer, 0, this.incomingDataBuffer.Length);
				String receivedMessages = this.pendingIncoming + Encoding.UTF8.GetString(this.incomingDataBuffer, 0, receivedCount);
				// The piece after the last '!' may be cut short, so it is kept and read with what comes next.
				Int32 ixLastTerminator = receivedMessages.LastIndexOf('!');
				// Example: for "c#1#2!p#!v#3" the last '!' is at index 8, so "v#3" is kept and
				// "c#1#2!p#!" is processed. With no '!', LastIndexOf gives -1, the whole text
				// stays pending and an empty string is processed.
				this.pendingIncoming = receivedMessages.Substring(ixLastTerminator + 1);
				this.ProcessReceivedMessages(receivedMessages.Substring(0, ixLastTerminator + 1));
				await enqueueOutgoingTask;
			}
			catch (SocketException e)
			{
				this.Disconnect();
				LoggerHost.GetLogger()?.LogException(e, "PC3D: data connection failure");
				await Task.Delay(DeviceClient.reconnectTimeoutMs, cancelToken);
			}
			catch (IOException e)
			{
				this.Disconnect();
				LoggerHost.GetLogger()?.LogException(e, "PC3D: network read failure");
				await Task.Delay(DeviceClient.reconnectTimeoutMs, cancelToken);
			}
			catch (Exception e)
			{
				LoggerHost.GetLogger()?.LogException(e, "PC3D: Failed to complete a device data read cycle");
				await Task.Delay(20, cancelToken);
			}
		}
		this.Disconnect();
	}

	async Task EnqueueOutgoingMessagesAsync(CancellationToken cancelToken)
	{
		while (true)
		{
			String outgoingMessage;
			lock (this.outgoingMessages)
			{
				if (this.outgoingMessages.Count == 0)
					break;
				outgoingMessage = this.outgoingMessages.Dequeue();
			}
			Byte[] encodedData = Encoding.UTF8.GetBytes(outgoingMessage);
			await this.perseeStream.WriteAsync(encodedData, 0, encodedData.Length, cancelToken);
		}
	}

	void ProcessReceivedMessages(String message)
	{
		// Empty pieces from consecutive '!' characters are dropped before dispatch.
		String[] ss = message.Split('!').Where(msg => msg.Length > 0).ToArray();
		foreach (String s in ss)
			this.ProcessReceivedMessage(s);
	}

	void ProcessReceivedMessage(String message)
	{
		Int32 ixSeparator = message.IndexOf('#');
		// Needs a non-empty command before the first '#', so a message with no '#' at all, such as
		// "p", is ignored. Example: "c#1#2" gives command "c" and payload ["1","2"].
		if (ixSeparator < 1 || message.Length <= ixSeparator)
			return;

		// split command and payload
		String command = message.Substring(0, ixSeparator);
		String[] payloadPieces = message.Substring(ixSeparator + 1).Split('#');

		// The filter lets SocketException through, so an authorization failure reaches the
		// connection loop, which disconnects and waits. Any other parse error is logged and only
		// that message is lost, and unknown commands are ignored.
		try
		{
			switch (command)
			{
				case "a":  this.HandleAuth(payloadPieces); break;
				case "c": this.HandleCounters(payloadPieces); break;
				case "v": this.HandleVisualizationData(payloadPieces); break;
				case "s": this.HandleSettings(payloadPieces); break;
				case "p": this.HandlePing(); break;
				case "dm": this.HandleMessage(payloadPieces); break;
				case "h": this.HandleStatusCode(payloadPieces); break;
			}
		}
		catch (Exception e) when (!(e is SocketException))
		{
			LoggerHost.GetLogger()?.LogException(e, "PC3D: Failed to parse a message");
		}
	}
	#endregion

	#region Connection management
	void ThrowIfConnectionDown()
	{
		// A zero-timeout Poll reports readable both when data is waiting and when the peer has
		// closed the connection; a one-byte Peek that returns 0 means it was closed. Peek leaves
		// any data in place for Read.
		if (!this.perseeTcp.Client.Poll(0, SelectMode.SelectRead))
			return;

		if (this.perseeTcp.Client.Receive(this.connectionReadbackBuffer, SocketFlags.Peek) != 0)
			return;

		// if the read returned no data, the connection is down
		LoggerHost.GetLogger()?.LogInfo($"PC3D: connection to {this.perseeAddress} is down");
		throw new SocketException((Int32)SocketError.HostDown);
	}

	void HandleAuth(IReadOnlyList<String> payload)
	{
		// A positive acknowledgement queues the channel settings, which go out on the next cycle.
		if (this.serverProtocol.ParseAcknowledgement(payload))
		{
			LoggerHost.GetLogger()?.LogInfo($"PC3D: logged in with {this.perseeAddress}");
			String encodedSettings = this.protocolAdapter.EncodeSettingsCommand(this.settingsToApply);
			lock (this.outgoingMessages) this.outgoingMessages.Enqueue(encodedSettings);
			return;
		}

		LoggerHost.GetLogger()?.LogInfo($"PC3D: authorization with {this.perseeAddress} failed");
		// Thrown as SocketException rather than handled here so that it passes the catch filter in
		// ProcessReceivedMessage.
		throw new SocketException((Int32)SocketError.InvalidArgument);
	}

	void HandleCounters(IReadOnlyList<String> payload)
	{
		OccupancyUpdate update = this.serverProtocol.ParseCounters(payload);
		this.RaiseOccupancyUpdated(update);
	}

	void HandleVisualizationData(IReadOnlyList<String> payload)
	{
		VisualData data = this.serverProtocol.ParseVisuals(payload);
		this.RaiseTrajectoriesUpdated(data.Trajectories, data.Contours);
	}

	void HandleSettings(IReadOnlyList<String> payload)
	{
		ChannelSpecificSettings decodedSettings = this.serverProtocol.ParseSettings(payload);
		this.RaiseSettingsReceived(decodedSettings);
	}

	void HandleMessage(IReadOnlyList<String> payload)
	{
		ChannelLayout msg = this.serverProtocol.ParseLayout(payload);
		this.RaiseDeviceMessageReceived(msg);
	}

	void HandleStatusCode(IReadOnlyList<String> payload)
	{
		Int16 statusCode = this.serverProtocol.ParseShort(payload);
		this.RaiseStatusCodeReceived(statusCode);
	}

	void Connect()
	{
		try
		{
			this.perseeTcp = new TcpClient()
			{
				ReceiveTimeout = reconnectTimeoutMs,
			};
			// Blocks the loop thread until the connection succeeds or fails.
			this.perseeTcp.Connect(this.perseeAddress, commandPort);
			this.perseeStream = this.perseeTcp.GetStream();
			this.pendingIncoming = String.Empty;

			// Authorization is placed first in the queue, and the counting state is added after it
			// only when broadcasting is enabled.
			this.EnqueueAuthorization();
			if (this.enabled)
				this.EnqueueCountingState();

			this.RaiseConnected();
		}
		catch (Exception e)
		{
			LoggerHost.GetLogger()?.LogException(e, $"PC3D: Failed to connect to {this.perseeAddress}");
			// Any connect failure is rethrown as SocketException, so the loop runs Disconnect and
			// waits the reconnect delay before trying again.
			throw new SocketException((Int32)SocketError.NetworkUnreachable);
		}
	}

	void Disconnect()
	{
		try
		{
			// Disconnecting is raised on every call, even when no connection is open.
			this.RaiseDisconnecting();

			if (this.IsConnected == false)
				return;

			this.perseeTcp.Dispose();
		}
		catch (Exception e)
		{
			LoggerHost.GetLogger()?.LogException(e, $"PC3D: Error occured while attempting to disconnect from {this.perseeAddress}");
		}
	}
	#endregion

	#region Client queueing
	void EnqueueCountingState()
	{
		String state = this.protocolAdapter.EncodeEventCommand(this.enabled);
		lock (this.outgoingMessages) this.outgoingMessages.Enqueue(state);
	}

	void EnqueueAuthorization()
	{
		String authorization = this.protocolAdapter.EncodeMd5Message(this.authenticate);
		// Authorization goes ahead of any commands queued while disconnected.
		lock (this.outgoingMessages)
		{
			// Queue has no way to insert at the front, so it is drained into an array, and then
			// the authorization and the old entries are queued again in their original order.
			String[] pending = this.outgoingMessages.ToArray();
			this.outgoingMessages.Clear();
			this.outgoingMessages.Enqueue(authorization);
			foreach (String message in pending)
				this.outgoingMessages.Enqueue(message);
		}
	}

	void EnqueueEraseSequence(Boolean erase)
	{
		if (erase)
		{
			String startErase = this.protocolAdapter.EncodeEraseCounters();
			lock (this.outgoingMessages) this.outgoingMessages.Enqueue(startErase);
		}
		// Sent in both cases and carries the erase flag itself.
		String countingState = this.protocolAdapter.EncodeEditEventCommand(erase);
		lock (this.outgoingMessages) this.outgoingMessages.Enqueue(countingState);
	}
	#endregion

	#region Event stubs
	void RaiseConnected() => this.Connected?.Invoke();

	void RaiseDisconnecting() => this.Disconnecting?.Invoke();

	void RaiseSettingsReceived(ChannelSpecificSettings s) => this.SettingsReceived?.Invoke(s);

	void RaiseOccupancyUpdated(OccupancyUpdate o) => this.OccupancyUpdated?.Invoke(o);

	void RaiseTrajectoriesUpdated(IReadOnlyList<Trajectory> t, IReadOnlyList<Contour> c) => this.TrajectoriesUpdated?.Invoke(t, c);

	void RaiseDeviceMessageReceived(ChannelLayout m) => this.DeviceMessageReceived?.Invoke(m);

	void RaiseStatusCodeReceived(Int16 s) => this.StatusCodeReceived?.Invoke(s);

	/// <summary>
	/// Raises PingReceived directly; no other payload is read for a ping.
	/// </summary>
	void HandlePing() => this.PingReceived?.Invoke();
	#endregion
}
