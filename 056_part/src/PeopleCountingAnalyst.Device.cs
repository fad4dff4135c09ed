using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.TrackerNS;
using PeopleCounting3D.Common;

/// <summary>
/// What the analyst does with the camera's messages: its counters become people-counting events of the channel,
/// the rest is kept for the client or logged. The camera counts by itself, so video frames are not used.
/// </summary>
internal sealed partial class PeopleCountingAnalyst {
	private Guid _channelId;
	private ChannelSpecificSettings _channelSettings;
	private DateTime _lastCountsTime;
	private VisualData _lastVisualData;
	private ChannelLayout _lastLayout;

	/// <summary>Set when the client shows the analyst's pictures.</summary>
	public bool IsVisible { get; private set; }

	/// <summary>Smallest height (mm) of a person the camera counts at the line, as it last reported.</summary>
	public short LineCrossingMinHumanHeight { get; private set; }

	private void Start(Guid channelId, PluginEnvironment env) {
		_channelId = channelId;
		_channelSettings = env.pluginSettings.channelSpecificSettings as ChannelSpecificSettings;
		_lastCountsTime = DateTime.UtcNow;
	}

	public override void Process(ImageData image, MotionMap motionMap, BackgroundImage background) {
	}

	/// <summary>The camera's last trajectories and contours, and its last picture of the scene.</summary>
	public override object GetAdditionalInfo() {
		return Tuple.Create(_lastVisualData, _lastLayout);
	}

	/// <summary>
	/// The camera's counters (since its last reset) as an event over the time since the previous one.
	/// </summary>
	private void ProcessOccupancy(OccupancyUpdate update) {
		var now = DateTime.UtcNow;
		var pcEvent = new PeopleCountingEvent {
			AlertID = _channelId,
			InCount = update.InCount,
			OutCount = update.OutCount,
			FirstTime = _lastCountsTime,
			EndTime = now
		};
		_lastCountsTime = now;
		GenerateEvent?.Invoke(pcEvent, false);
	}

	private void ProcessTrajectories(IReadOnlyList<Trajectory> trajectories, IReadOnlyList<Contour> contours) {
		_lastVisualData = new VisualData(trajectories, contours);
	}

	private void ProcessDeviceMessage(ChannelLayout layout) {
		_lastLayout = layout;
	}

	private void ProcessSettings(ChannelSpecificSettings settings) {
		LoggerHost.GetLogger()?.LogInfo($"PC3D: camera of {_channelId} counts at line {settings.LinePoint1}-{settings.LinePoint2}, from {settings.MinHumanHeight} mm");
	}

	private void NotifyConnected() {
		LoggerHost.GetLogger()?.LogInfo($"PC3D: camera of {_channelId} connected");
	}

	private void NotifyDisconnecting() {
		LoggerHost.GetLogger()?.LogInfo($"PC3D: camera of {_channelId} disconnecting");
	}

	private void NotifyPing() {
		LoggerHost.GetLogger()?.LogDebug($"PC3D: camera of {_channelId} alive");
	}
}
