/*
 * Builds per-channel ChannelAnalyser2 instances from a fixed set of shared services captured once
 * at construction. Each creation looks up any saved analyser state for the channel in the server
 * state store, then hands that state and every shared service to ChannelAnalyser2.CreateAnalyser.
 * The channel type becomes a reserved flag, and the frame-release option is applied to the new
 * analyser's settings afterwards. The small static helpers only wrap single calls so the creation
 * path reads as a sequence of steps.
 */
using System;
using Gardalor.Analysis;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ScheduledReports;
using GardalorServer;

internal class ChannelAnalyserFactory
{
	private readonly IChannelsConfigReader _channelsConfigReader;

	/// <summary>
	/// Despite its name, this holds the ServerStatesManager that supplies previously saved
	/// per-channel analyser states.
	/// </summary>
	private readonly ServerStatesManager reservedChannelsHandle;

	private readonly IMultiServerConfigReader _multiServerConfigReader;

	private readonly ArchiveWriter _archiveWriter;

	private readonly ArchiveSynchronizer _archiveSynchronizer;

	private readonly IReplicationArchiveProvider _replicationArchiveProvider;

	private readonly IPluginAnalystToolSet _pluginAnalystToolSet;

	/// <summary>
	/// Created once per factory, so every analyser built by this instance shares the same report
	/// engine.
	/// </summary>
	private readonly ScheduledReportEngine _scheduledReportEngine;

	public ChannelAnalyserFactory(IChannelsConfigReader channelsConfigReader, ServerStatesManager serverStatesManager, IMultiServerConfigReader multiServerConfigReader, ArchiveWriter archiveWriter, ArchiveSynchronizer archiveSynchronizing, IReplicationArchiveProvider replicationArchiveProvider, IPluginAnalystToolSet pluginAnalystToolSet)
	{
		this._channelsConfigReader = channelsConfigReader;
		this.reservedChannelsHandle = serverStatesManager;
		this._multiServerConfigReader = multiServerConfigReader;
		this._archiveWriter = archiveWriter;
		this._archiveSynchronizer = archiveSynchronizing;
		this._replicationArchiveProvider = replicationArchiveProvider;
		this._pluginAnalystToolSet = pluginAnalystToolSet;
		this._scheduledReportEngine = ChannelAnalyserFactory.CreateScheduledReportEngine();
	}

	/// <summary>
	/// A null secChannel is not checked here; it fails when its Id is read during the state lookup,
	/// unless the saved state list is empty.
	/// </summary>
	public ChannelAnalyser2 CreateChannelAnalyser(SecChannel secChannel, ServerEventReceiver serverEventReceiver, ChannelInServerType channelType, bool isReleasingFramesAfterAnalyse)
	{
		if (serverEventReceiver == null)
		{
			throw ChannelAnalyserFactory.CreateArgumentNullException(Module.w<string>(1000089781u));
		}
		// Stays null when no saved state matches, so the analyser is created without prior state.
		ChannelAnalyserState channelAnalyserState = null;
		// Linear search by channel Id; the first matching entry wins if the list holds duplicates
		// for one channel.
		foreach (Tuple<Guid, ChannelAnalyserState> tuple in ChannelAnalyserFactory.GetServerStatesSaveable(this.reservedChannelsHandle).ChannelsStates)
		{
			if (tuple.Item1 == ChannelAnalyserFactory.GetChannelId(secChannel))
			{
				channelAnalyserState = tuple.Item2;
				break;
			}
		}
		// Only ChannelInServerType.Reserved yields true for the reserved flag; every other channel
		// type is passed as false.
		ChannelAnalyser2 channelAnalyser = ChannelAnalyserFactory.CreateChannelAnalyserInstance(secChannel, channelAnalyserState, this._archiveWriter, this._archiveSynchronizer, serverEventReceiver, channelType == ChannelInServerType.Reserved, this._replicationArchiveProvider, this._pluginAnalystToolSet, this._multiServerConfigReader, this._channelsConfigReader, this._scheduledReportEngine);
		// Set after creation, so this value replaces whatever the analyser's settings held from
		// construction or restored state.
		channelAnalyser.Settings.IsReleasingFramesAfterAnalyse = isReleasingFramesAfterAnalyse;
		return channelAnalyser;
	}

	internal static ScheduledReportEngine CreateScheduledReportEngine()
	{
		return new ScheduledReportEngine();
	}

	internal static ArgumentNullException CreateArgumentNullException(string paramName)
	{
		return new ArgumentNullException(paramName);
	}

	/// <summary>
	/// Each call asks the manager for its instance again; CreateChannelAnalyser calls this once per
	/// analyser creation.
	/// </summary>
	internal static ServerStateSaveable GetServerStatesSaveable(ServerStatesManager serverStatesManager)
	{
		return serverStatesManager.GetServerInstanceForStateSaving();
	}

	internal static Guid GetChannelId(SecChannel secChannel)
	{
		return secChannel.Id;
	}

	internal static ChannelAnalyser2 CreateChannelAnalyserInstance(SecChannel secChannel, ChannelAnalyserState channelAnalyserState, ArchiveWriter archiveWriter, ArchiveSynchronizer archiveSynchronizer, ServerEventReceiver serverEventReceiver, bool isReserved, IReplicationArchiveProvider replicationArchiveProvider, IPluginAnalystToolSet pluginAnalystToolSet, IMultiServerConfigReader multiServerConfigReader, IChannelsConfigReader channelsConfigReader, ScheduledReportEngine scheduledReportEngine)
	{
		return ChannelAnalyser2.CreateAnalyser(secChannel, channelAnalyserState, archiveWriter, archiveSynchronizer, serverEventReceiver, isReserved, replicationArchiveProvider, pluginAnalystToolSet, multiServerConfigReader, channelsConfigReader, scheduledReportEngine);
	}
}
