/*
 * A channel analyst that links the host to one people-counting device. Initialize runs Start,
 * builds the report generator over the archive events reader, takes the host and password from the
 * channel configuration, swaps in a fresh DeviceClient and turns broadcasting on. Events from the
 * client are forwarded to the Process and Notify methods and to LineCrossingMinHumanHeight.
 * Scheduled reports go through the generator built in Initialize.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.ScheduledReports;
using PeopleCounting3D.Common;

[PluginGUIName("Plugins.PeopleCounting3D.Pc3DPerseePluginName")]
[Guid("19E81851-F745-4F71-AE70-1D4B7BC3900B")]
internal sealed partial class PeopleCountingAnalyst : VideoAnalyst,
	IScheduledReportGenerator {
	/// <summary>
	/// Replaced on every Initialize; the Connect and Disconnect methods subscribe and unsubscribe
	/// the same set of handlers.
	/// </summary>
	private DeviceClient _deviceClient;
	private ScheduledReportGenerator _reportGenerator;
	private IArchiveEventsReader _archiveEventsReader;
	private IScheduledReportCapability _capability;

	/// <summary>
	/// Created on first access and then reused.
	/// </summary>
	public IScheduledReportCapability Capability => _capability ?? (_capability = new PeopleCountingReportCapability());

	public override void Initialize(Guid channelId, IPluginAnalystToolSet toolSet, PluginEnvironment env) {
		Start(channelId, env);
		_archiveEventsReader = toolSet.ArchiveEventsReader;

		_reportGenerator = new ScheduledReportGenerator(
			_archiveEventsReader, channelId);

		var ip = toolSet.ConfigReader.FindChannel(channelId).IpAndPort;
		var portpos = ip.IndexOf(":", StringComparison.Ordinal);
		if (portpos >= 0)
		{
			ip = ip.Substring(0, portpos);
		}
		// Stays empty when the channel description is not found.
		string password = "";
		{
		    IChannelDescription desc = toolSet.ConfigReader.FindChannel(channelId);
		    if (desc != null)
		    {
		        password = desc.Password;
		    }
		}
		// Detaches any earlier client before a new one is made, so old event handlers cannot keep
		// feeding this analyst.
		DisconnectClient();
		ConnectClient(ip, password);
		// Turns device broadcasting on as soon as the client exists.
		OnActiveChanged(true);
	}

	public override void Dispose() {
		DisconnectClient();
	}

	public override PluginSettings SetSettings(Guid channelId, ISettingsHost host,
		PluginSettings settings) {
		// Returns the given settings unchanged.
		return settings;
	}

	public bool SupportsLiveUpdate() {
		return false;
	}

	private void OnActiveChanged(bool isEnabled) {
		_deviceClient.SetBroadcastEnabled(isEnabled);
	}

	private void OnPausedChanged(bool isEnabled) {
		_deviceClient.SetRecordingState(isEnabled);
	}

	private void OnVisibleChanged(bool isEnabled) {
		IsVisible = isEnabled;

		// Hiding also stops recording; showing again does not restart it.
		if (!isEnabled) {
			_deviceClient.SetRecordingState(false);
		}
	}

	private void ConnectClient(string ipAddress, string password) {
		// _channelSettings is handed to the client at construction time, so it must already be set
		// when this runs.
		_deviceClient = new DeviceClient(ipAddress, _channelSettings, password);
		_deviceClient.OccupancyUpdated += HandleOccupancyUpdated;
		_deviceClient.TrajectoriesUpdated += HandleTrajectoriesUpdated;
		_deviceClient.SettingsReceived += HandleSettingsReceived;
		_deviceClient.Connected += HandleConnected;
		_deviceClient.Disconnecting += HandleDisconnecting;
		_deviceClient.PingReceived += HandlePingReceived;
		_deviceClient.DeviceMessageReceived += HandleDeviceMessage;
		_deviceClient.StatusCodeReceived += HandleStatusCode;
	}

	private void HandleStatusCode(short lineCrossingMinHumanHeight) {
		LineCrossingMinHumanHeight = lineCrossingMinHumanHeight;
	}

	/// <summary>
	/// Each subscription added in ConnectClient must also be removed here, or the disposed client
	/// would still hold references to this analyst.
	/// </summary>
	private void DisconnectClient() {
		if (_deviceClient == null) {
			return;
		}

		_deviceClient.OccupancyUpdated -= HandleOccupancyUpdated;
		_deviceClient.TrajectoriesUpdated -= HandleTrajectoriesUpdated;
		_deviceClient.SettingsReceived -= HandleSettingsReceived;
		_deviceClient.Connected -= HandleConnected;
		_deviceClient.Disconnecting -= HandleDisconnecting;
		_deviceClient.PingReceived -= HandlePingReceived;
		_deviceClient.DeviceMessageReceived -= HandleDeviceMessage;
		_deviceClient.StatusCodeReceived -= HandleStatusCode;
		_deviceClient.Dispose();
	}

	private void HandleOccupancyUpdated(OccupancyUpdate t) {
		ProcessOccupancy(t);
	}

	private void HandleTrajectoriesUpdated(IReadOnlyList<Trajectory> trajectories, IReadOnlyList<Contour> contours) {
		ProcessTrajectories(trajectories, contours);
	}

	private void HandleSettingsReceived(ChannelSpecificSettings settings) {
		ProcessSettings(settings);
	}

	private void HandleConnected() {
		NotifyConnected();
	}

	private void HandleDisconnecting() {
		NotifyDisconnecting();
	}

	private void HandlePingReceived() {
		NotifyPing();
	}

	/// <summary>
	/// Only valid after Initialize, which creates _reportGenerator.
	/// </summary>
	public async Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings reportSettings,
		CancellationToken token) {
		return await _reportGenerator.GenerateReportAsync(reportSettings, token);
	}

	private void HandleDeviceMessage(ChannelLayout viewerData) {
		ProcessDeviceMessage(viewerData);
	}
}
