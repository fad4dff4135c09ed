/*
 * Handles the authenticated "ptz" HTTP request for one camera channel: after the permission and
 * channel checks, requests for non-local channels are proxied; otherwise the "command" parameter
 * becomes a PtzCommand stamped with the caller's priority. Movement commands are first checked
 * against capabilities fetched live from the camera, and continuous moves also arm a per-channel
 * stop timer. Queries wait for the camera's answering event and serialize it into the response.
 * Camera replies arrive through an event queue attached to the real-time channel under this
 * request's id; the finally block detaches it and disposes the queue, so each instance serves a
 * single request.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.RawProcessors;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.PTZ;
using Gardalor.Config;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.Statistics;
using Gardalor.DataModel;
using System.Windows;

[RawRequestProcessorRegInfo(RequestName = "ptz", NeedAuth = true, RequestProcessorType = typeof(PtzRequestProcessor))]
internal class PtzRequestProcessor : PtzProcessorBase
{
	/// <summary>
	/// Supplies the real-time channel that commands are sent to and events are read from.
	/// </summary>
	private readonly IVideoServerBehaviour _videoserverBehaviour;

	/// <summary>
	/// Receives camera events for this request only while attached to _rtChannel; it is disposed in
	/// Process, so it is not reused.
	/// </summary>
	private readonly ChannelEventQueue _eventQueue = new ChannelEventQueue(10, false);
	/// <summary>
	/// Unique per instance; identifies this request's attachment on the shared channel so detaching
	/// removes only its own queue.
	/// </summary>
	private readonly Guid _attachId = Guid.NewGuid();
	/// <summary>
	/// Lower-cased command name, kept for the "does not support" error text.
	/// </summary>
	private string _ptzCommandName;
	private RealTimeCameraChannel _rtChannel;
	/// <summary>
	/// Static, so it is shared by all requests and guarded by lock; it is keyed by channel, so each
	/// channel holds at most one stop timer at a time.
	/// </summary>
	private static readonly Dictionary<Guid, StopPtzTimer> StopPtzTimers = new Dictionary<Guid, StopPtzTimer>();
	private ResponseSerializer _responseFormat;

	public PtzRequestProcessor(PlatformServicesProvider platformServicesProvider, RequestValidator requestValidator, IAuthorizator authorizator, IVideoServerBehaviour videoserverBehaviour, ServerProvidingService serverProvidingService, IChannelsConfigReader channelsConfigReader)
		: base(platformServicesProvider, requestValidator, authorizator, serverProvidingService, channelsConfigReader)
	{
		_videoserverBehaviour = videoserverBehaviour;
	}

	protected override void PrepareResponse()
	{
		// Any origin may call this endpoint from a browser; the header is added before the base
		// headers are set.
		HttpResponse.AddHeader("Access-Control-Allow-Origin", "*");
		base.SetResponseHeaders();
	}

	public override void Process()
	{
		// Each failed check has already written its error, so returning here leaves a complete
		// response.
		if (!CheckPreconditions()) return;

		// When the channel lives on another server, the proxied response is the whole answer and
		// nothing below runs.
		if (ForwardToServer()) return;

		_rtChannel = _videoserverBehaviour.GetRtChannel(ChannelId, CurrentUser.GetAuthInfo());

		_responseFormat = ResponseSerializer.Create(HttpRequestFilePartParameters, HttpRequest.Headers, true);

		PtzCommand command;

		try
		{
			command = TryBuildCommand();
			if (command == null) return;

			// The two flags are mutually exclusive, because IsMovementCommand returns false for
			// every type that IsQuery accepts.
			bool cameraHotResponse = command.IsMovementCommand();
			bool cameraColdResponse = command.IsQuery();

			if (cameraHotResponse)
			{
				// The queue must be attached before any command is sent, or the capabilities event
				// answering the check could be missed.
				_rtChannel.AttachEventQueue(_attachId, _eventQueue);
				if (!TryExecHotPtzWithCustomResponse(command, cameraColdResponse))
					//False here means that error response was returned
					return;
			}
			if (cameraColdResponse)
			{
				_rtChannel.AttachEventQueue(_attachId, _eventQueue);
				ExecColdPtzWithCustomResponse(command);
			}
			// Stop and GoToPreset are neither hot nor cold; they are sent with no capability check
			// and acknowledged with "OK" straight away.
			if (cameraHotResponse || cameraColdResponse)
				return;

			_rtChannel.ExecCommand(command); // Other ptz commands
			WriteError("OK");
		}
		finally
		{
			// Runs on every path, including a null command, so the channel never keeps this
			// request's queue after the response.
			_rtChannel.DetachEventQueue(_attachId);
			_rtChannel.FullDetachFrameQueue(_attachId);
			_eventQueue.Dispose();
		}
	}

	private static bool TryPtzCapsCheck(PtzCommand command, string ptzCommandName, PtzCapabilities ptzCapabilities, out string errMessage)
	{
		if (!PtzCapabilityChecker.IsSupported(command, ptzCapabilities))
		{
			errMessage = string.Format("Camera does not support '{0}' command", ptzCommandName);
			return false;
		}

		errMessage = string.Empty;
		return true;
	}

	private Resolution GetStreamResolution()
	{
		StreamStatistics statistics;
		// Only the main video stream counts; with no statistics or no known size yet, the result
		// is null and CameraCapabilities.Resolution is serialized as null.
		if (_rtChannel.GetStreamsStatistics().TryGetStreamStatistics(ChannelStreamTypes.MainVideo, out statistics))
		{
			StreamSizeStatistic streamStats;
			if (statistics.TryGetStreamSize(out streamStats))
				return new Resolution { Width = streamStats.Size.Width, Height = streamStats.Size.Height };
		}
		return null;
	}

	private void StartStopPtzTimer()
	{
		lock (StopPtzTimers)
		{
			if (StopPtzTimers.ContainsKey(ChannelId))
				StopPtzTimers[ChannelId].Dispose();
			// The delayed stop carries the same priority and user id as the move it ends, so its
			// priority matches the move it stops.
			StopPtzCommand stopPtzCommand = new StopPtzCommand { PtzPriorityLevel = CurrentUser.Group?.PtzPriority ?? PtzPriorityLevel.NotUse, PtzPriorityToken = CurrentUser.Id };
			// The lambda captures this request's _rtChannel, so the stop goes out through that
			// channel even after this request has finished.
			StopPtzTimer timer = new StopPtzTimer("StopPtz on channelid=" + ChannelId, () => _rtChannel.ExecCommand(stopPtzCommand));
			StopPtzTimers[ChannelId] = timer;
			int stopPtzTimeout;
			// A missing or non-integer "stoptimeout" falls back to 500, e.g. stoptimeout=abc gives
			// 500 and stoptimeout=1200 gives 1200.
			if (!HttpRequestFilePartParameters.TryGetValue("stoptimeout", out string stopTimeoutText) || !int.TryParse(stopTimeoutText, out stopPtzTimeout))
				stopPtzTimeout = 500;
			timer.Start(stopPtzTimeout);
		}
	}

	/// <summary>
	/// Fetches capabilities, rejects unsupported commands, then sends the command. It returns false
	/// only after writing an error. As Process calls it, isGroupedWithStoppableCommand is always
	/// false, so "OK" is written here.
	/// </summary>
	private bool TryExecHotPtzWithCustomResponse(PtzCommand command, bool isGroupedWithStoppableCommand)
	{
		PtzCapabilities ptzCaps = GetCameraPtzCapabilities();
		// A null result means WaitChannelEvent produced no capabilities event in time, so it is
		// reported as a timeout rather than as unsupported.
		if (ptzCaps == null)
		{
			WriteError("Timeout error");
			return false;
		}

		string errMessage;
		if (!TryPtzCapsCheck(command, _ptzCommandName, ptzCaps, out errMessage))
		{
			WriteError(errMessage);
			return false;
		}

		// Only the three Start* commands arm the timer, and it is armed before the move is sent.
		if (command.IsContinuousMove())
			StartStopPtzTimer();

		_rtChannel.ExecCommand(command);

		if (!isGroupedWithStoppableCommand)
			WriteError("OK");

		return true;
	}

	private void ExecColdPtzWithCustomResponse(PtzCommand command)
	{
		_rtChannel.ExecCommand(command);

		// Blocks for up to the WaitChannelEvent limits; the queue was attached in Process before
		// the query was sent.
		RawEvent channelEvent = WaitChannelEvent(command.GetExpectedEventType());

		WriteEventResponse(channelEvent);
	}

	private void WriteEventResponse(RawEvent channelEvent)
	{
		byte[] result = null;

		// The event's runtime type picks the payload: capabilities plus stream resolution, preset
		// names, or a boolean.
		if (channelEvent is PtzCapabilitiesEvent eventPtzCapabilities)
		{
			PtzCapabilities capabilities = eventPtzCapabilities.Capabilities;
			Resolution resolution = GetStreamResolution(); // Stream resolution

			result = ProcessingDataObjToBytesWithParsingError(new CameraCapabilities { PtzCapabilities = capabilities, Resolution = resolution }, _responseFormat);
		}

		if (channelEvent is PtzPresetRefreshEvent eventPreset)
			result = ProcessingDataObjToBytesWithParsingError(eventPreset.PresetsNames, _responseFormat);

		// "canoperate" answers true when the caller's priority is at least the level the camera
		// reports; a user with no group is compared as NotUse.
		if (channelEvent is PtzPriorityLevelStateEvent eventPriorityLevelState)
			result = ProcessingDataObjToBytesWithParsingError((CurrentUser.Group?.PtzPriority ?? PtzPriorityLevel.NotUse) >= eventPriorityLevelState.PriorityLevel, _responseFormat);

		// Reached for a null event or for any event of another type; both are reported as a
		// timeout.
		if (result == null)
		{
			WriteError("Timeout error");
			return;
		}

		HttpResponse.ContentType = _responseFormat.ContentType;
		HttpResponse.OutputStream.Write(result, 0, result.Length);
		// Closing the stream ends the response, so nothing may be written after this.
		HttpResponse.OutputStream.Close();
	}

	private PtzCapabilities GetCameraPtzCapabilities()
	{
		PtzCommand command = new GetCapabilitiesPtzCommand();
		_rtChannel.ExecCommand(command);

		// WaitChannelEvent returns the requested event or null, but on timeout the last unmatched
		// event, which this cast turns into null (reported as a timeout).
		var caps = WaitChannelEvent(command.GetExpectedEventType()) as PtzCapabilitiesEvent;

		return caps?.Capabilities;
	}

	private RawEvent WaitChannelEvent(Type eventType)
	{
		// Each dequeue waits up to 5000, and a dequeue that returns nothing ends the search with
		// null.
		CoreEvent channelEvent = _eventQueue.Dequeue(5000);
		var now = Environment.TickCount;
		// Non-matching events are skipped until a match or until the 15000 budget, counted from
		// the Environment.TickCount taken above in milliseconds, runs out. For example, a steady
		// stream of unrelated events ends the loop after about 15 s and returns the last of them.
		while (channelEvent != null && !TickTimeoutChecker.IsTimeOut(ref now, 15000d))
		{
			if (channelEvent.RawEvent.GetType() == eventType)
				break;
			channelEvent = _eventQueue.Dequeue(5000);
		}
		return channelEvent?.RawEvent;
	}

	private PtzCommand TryBuildCommand()
	{
		string command;
		if (!HttpRequestFilePartParameters.TryGetValue("command", out command))
		{
			WriteError("Parameter 'command' is not presented");
			return null;
		}

		PtzCommand ptzCommand = null;
		// Lower-casing makes the command name case-insensitive, e.g. "StartMove" and "startmove"
		// both reach the same case.
		_ptzCommandName = command.ToLowerInvariant();
		PtzCommandValidator.Validate(_ptzCommandName);
		switch (_ptzCommandName)
		{
			case "startmove":
				ptzCommand = GetStartMoveCommand();
				break;
			case "startchangefocus":
				ptzCommand = GetStartChangeFocusCommand();
				break;
			case "startzoom":
				ptzCommand = GetStartZoomCommand();
				break;
			case "stop":
				ptzCommand = new StopPtzCommand();
				break;
			case "gotopreset":
				ptzCommand = GetGoToPresetCommand();
				break;
			case "gohome":
				ptzCommand = GetGoHomeCommand();
				break;
			case "setautofocus":
				ptzCommand = GetSetAutoFocusCommand();
				break;
			case "showrect":
				ptzCommand = GetShowRectCommand();
				break;
			case "getcapabilities":
				ptzCommand = GetGetCapabilitiesCommand();
				break;
			case "getpresets":
				ptzCommand = GetGetPresetsCommand();
				break;
			case "moveto":
				ptzCommand = GetMoveToCommand();
				break;
			case "move":
				ptzCommand = GetMoveCommand();
				break;
			case "zoom":
				ptzCommand = GetZoomCommand();
				break;
			case "canoperate":
				ptzCommand = GetPriorityLevelQueryCommand();
				break;
			// An unknown name writes its error here and leaves ptzCommand null, so Process returns
			// without sending anything.
			default: 
				WriteError("unsupported or unknown command");
				break;
		}

		// A null command means a parameter helper or the default case has already written an
		// error.
		if (ptzCommand != null)
		{
			ptzCommand.PtzPriorityLevel = CurrentUser.Group?.PtzPriority ?? PtzPriorityLevel.NotUse;
			ptzCommand.PtzPriorityToken = CurrentUser.Id;
		}

		return ptzCommand;
	}

	private PtzCommand GetZoomCommand()
	{
		int step;

		if (!TryGetParameterAsInt("zoomstep", out step))
			return null;

		return new ZoomPtzCommand(step);
	}

	private PtzCommand GetMoveToCommand()
	{
		int x;
		int y;
		int width;
		int height;
		// Parameters are read in order and the first missing or bad one writes its error and
		// stops, so only one error is reported per request.
		if (!TryGetParameterAsInt("x", out x) || !TryGetParameterAsInt("y", out y) || !TryGetParameterAsInt("width", out width) || !TryGetParameterAsInt("height", out height))
			return null;

		// The stream type is left Undefined; the target point and size come straight from the
		// query values.
		return new MoveToPtzCommand(StreamTypes.Undefined, new Point(x, y), new Size(width, height));
	}

	private PtzCommand GetGetPresetsCommand()
	{
		return new PresetsQueryPtzCommand();
	}

	private PtzCommand GetGetCapabilitiesCommand()
	{
		return new GetCapabilitiesPtzCommand();
	}

	private PtzCommand GetPriorityLevelQueryCommand()
	{
		return new PriorityLevelQueryPtzCommand();
	}

	private PtzCommand GetStartZoomCommand()
	{
		int speed;

		if (!TryGetParameterAsInt("speed", out speed))
			return null;

		return new StartZoomPtzCommand(speed);
	}

	private PtzCommand GetStartChangeFocusCommand()
	{
		int speed;

		if (!TryGetParameterAsInt("speed", out speed))
			return null;

		return new StartChangeFocusPtzCommand(speed);
	}

	private PtzCommand GetShowRectCommand()
	{
		int x;
		int y;
		int width;
		int height;
		int frameWidth;
		int frameHeight;
		if (!TryGetParameterAsInt("x", out x) || !TryGetParameterAsInt("y", out y) || !TryGetParameterAsInt("width", out width) || !TryGetParameterAsInt("height", out height) ||
			!TryGetParameterAsInt("framewidth", out frameWidth) || !TryGetParameterAsInt("frameheight", out frameHeight))
			return null;

		// The rectangle is given together with the frame size it was measured in, from
		// "framewidth" and "frameheight".
		return new ShowRectPtzCommand(StreamTypes.Undefined, new Rect(x, y, width, height), new Size(frameWidth, frameHeight));
	}

	private PtzCommand GetSetAutoFocusCommand()
	{
		return new SetAutoFoucsPtzCommand();
	}

	private PtzCommand GetGoHomeCommand()
	{
		return new GoHomePtzCommand();
	}

	private PtzCommand GetGoToPresetCommand()
	{
		int presetIndex;
		// "presetindex" is optional and counted from zero, so presetindex=0 selects preset 1. When
		// it is absent, the required one-based "index" is used as is, e.g. index=3 selects preset
		// 3.
		if (TryGetParameterAsInt("presetindex", out presetIndex, false))
			return new GoToPresetPtzCommand(presetIndex + 1);
		int index;
		if (TryGetParameterAsInt("index", out index))
			return new GoToPresetPtzCommand(index);

		return null;
	}

	private PtzCommand GetMoveCommand()
	{
		int panstep;
		int tiltstep;

		// "tiltstep" is checked before "panstep", but the constructor takes pan first.
		if (!TryGetParameterAsInt("tiltstep", out tiltstep) || !TryGetParameterAsInt("panstep", out panstep))
			return null;

		return new MovePtzCommand(StreamTypes.Undefined, panstep, tiltstep);
	}

	private PtzCommand GetStartMoveCommand()
	{
		int tiltSpeed;
		int panSpeed;

		// As with move, tilt is validated first while the constructor takes pan speed first.
		if (!TryGetParameterAsInt("tiltspeed", out tiltSpeed) || !TryGetParameterAsInt("panspeed", out panSpeed))
			return null;

		return new StartMovePtzCommand(StreamTypes.Undefined, panSpeed, tiltSpeed);
	}

	/// <summary>
	/// Returns false with parameterValue 0 on failure. A missing optional parameter fails silently,
	/// but an unparsable value writes an error even when the parameter is optional.
	/// </summary>
	private bool TryGetParameterAsInt (String parameterName, out int parameterValue, bool isRequired = true)
	{
		parameterValue = 0;
		if (!HttpRequestFilePartParameters.ContainsKey(parameterName))
		{
			if (isRequired)
				WriteError(parameterName + " parameter is not presented ");
			return false;
		}
		if (!int.TryParse(HttpRequestFilePartParameters[parameterName], out parameterValue))
		{
			WriteError("Error parsing " + parameterName + " parameter");
			return false;
		}
		return true;
	}

	private bool CheckPreconditions()
	{
		// Users with no group skip the CanPTZ check; only a group that forbids PTZ is rejected.
		if (CurrentUser.Group != null && !CurrentUser.Group.CanPTZ)
		{
			WriteError("User is not allowed to access PTZ");
			return false;
		}

		// ValidateChannel assigns SecChannel, so it has to run before the IsPTZ check reads it.
		if (!ValidateChannel()) return false;

		if (!SecChannel.IsPTZ)
		{
			WriteError("PTZ is not switched on camera");
			return false;
		}

		return true;
	}
}

internal static class PtzCommandExtensions
{
	/// <summary>
	/// The Start* commands run until stopped, which is why they get the automatic stop timer.
	/// </summary>
	public static bool IsContinuousMove (this PtzCommand command)
	{
		return command is StartChangeFocusPtzCommand || command is StartMovePtzCommand || command is StartZoomPtzCommand;
	}

	public static bool IsQuery(this PtzCommand command)
	{
		return command is GetCapabilitiesPtzCommand || command is PresetsQueryPtzCommand || command is PriorityLevelQueryPtzCommand;
	}

	/// <summary>
	/// Returns the event type that answers a query, or null for any other command.
	/// </summary>
	public static Type GetExpectedEventType(this PtzCommand command)
	{
		if (command is GetCapabilitiesPtzCommand)
			return typeof(PtzCapabilitiesEvent);
		if (command is PresetsQueryPtzCommand)
			return typeof(PtzPresetRefreshEvent);
		if (command is PriorityLevelQueryPtzCommand)
			return typeof(PtzPriorityLevelStateEvent);
		return null;
	}

	/// <summary>
	/// Treats every command not listed here as movement, so new command types get the capability
	/// check by default.
	/// </summary>
	public static bool IsMovementCommand(this PtzCommand command)
	{
		return !(command is StopPtzCommand || command is GoToPresetPtzCommand || command is PresetsQueryPtzCommand ||
		         command is GetCapabilitiesPtzCommand || command is PriorityLevelQueryPtzCommand);
	}
}
