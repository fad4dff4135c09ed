/*
 * Keeps a registry of real-time camera channels keyed by channel id and drives their lifecycle: a
 * channel is first built from the common config and wired to its analyser, decoding and event
 * plumbing, then started, stopped and finally removed and disposed. Every read or write of the
 * registry takes _syncRoot and then the config controller's synchronized block, in that order.
 * Subscribers get an event after a channel is added, started or stopped, and around each removal.
 * In replication mode channels are not stored here, and start and stop act only on the replicated
 * analyser held by the analysers controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Gardalor;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.IpDevices;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Registration;
using Gardalor.IpDevices.IO;
using Gardalor.Tour;
using Gardalor.Util;
using Gardalor.Analysis;
using Gardalor.ClientServer;
using GardalorServer;

/// <summary>
/// Manages the real time camera channels of the server:
/// initializes, starts, stops and removes them.
/// </summary>
internal class RealTimeChannelsManager : IService, Gardalor.RealTimeFrameProviding.IRtChannelsProvider, Gardalor.RealTimeFrameProviding.IRtChannelsController
{
    #region Private services

    /// <summary>
    /// The common configuration controller
    /// </summary>
    private readonly ICommonConfigController _commonConfigController;

    /// <summary>
    /// Decodes video frames
    /// </summary>
    private readonly FrameDecodingService _frameDecodingService;

    /// <summary>
    /// The video frame analysers controller
    /// </summary>
    private readonly ChannelAnalysersController _channelAnalysersController;


    /// <summary>
    /// Saves the server states
    /// </summary>
    private readonly ServerStatesManager _serverStatesManager;

    /// <summary>
    /// Reserve logic contains and controls state of reserve mode
    /// </summary>
    private readonly ILifecycleHost _reservingLogic;

    /// <summary>
    /// Push subsystem used by push cameras
    /// </summary>
    private readonly PushSubsystem _pushSubsystem;

    /// <summary>
    /// Config reader
    /// </summary>
    private readonly IChannelsConfigReader _channelsConfigReader;

    /// <summary>
    /// Collection of RealTimeCameraChannels (channels with video)
    /// Key - channel id
    /// </summary>
    private readonly Dictionary<Guid, RealTimeCameraChannel> _rtChannels;

    /// <summary>
    /// Synchronization object for the channels collection
    /// </summary>
    private readonly object _syncRoot = new object();

    /// <summary>
    /// Runs the channels' scenario actions and scheduled tasks on the server
    /// </summary>
    private readonly ScenarioRunner _scenarioRunner;

    #endregion

    #region Events

    /// <summary>
    /// Raised when a channel has been initialized and added
    /// </summary>
    public event Action<Guid> RtChannelAdded;

    /// <summary>
    /// Raised before a channel is removed
    /// </summary>
    public event Action<Guid> RtChannelRemoving;

    /// <summary>
    /// Raised after a channel has been removed
    /// </summary>
    public event Action<Guid> RtChannelRemoved;

    /// <summary>
    /// Raised when a channel has been stopped
    /// </summary>
    public event Action<Guid> RtChannelStoped;

    /// <summary>
    /// Raised when a channel has been started
    /// </summary>
    public event Action<Guid> RtChannelStarted;

    #endregion

    #region Ctor

    /// <summary>
    /// Creates instance
    /// </summary>
    /// <param name="commonConfigController"></param>
    /// <param name="frameDecodingService"></param>
    /// <param name="channelAnalysersesController"></param>
    /// <param name="serverStatesManager"></param>
    /// <param name="reservingLogic"></param>
    /// <param name="pushSubsystem"></param>
    public RealTimeChannelsManager(ICommonConfigController commonConfigController, FrameDecodingService frameDecodingService,
        ChannelAnalysersController channelAnalysersesController,
        ServerStatesManager serverStatesManager,
        ILifecycleHost reservingLogic, PushSubsystem pushSubsystem)
    {
        // Every dependency is required; a null one fails construction immediately rather than on
        // first use.
        if (commonConfigController == null) throw new ArgumentNullException(nameof(commonConfigController));
        if (frameDecodingService == null) throw new ArgumentNullException(nameof(frameDecodingService));
        if (channelAnalysersesController == null) throw new ArgumentNullException(nameof(channelAnalysersesController));
        if (serverStatesManager == null) throw new ArgumentNullException(nameof(serverStatesManager));
        if (reservingLogic == null) throw new ArgumentNullException(nameof(reservingLogic));
        if (pushSubsystem == null) throw new ArgumentNullException(nameof(pushSubsystem));

        _commonConfigController = commonConfigController;
        _frameDecodingService = frameDecodingService;
        _channelAnalysersController = channelAnalysersesController;
        _serverStatesManager = serverStatesManager;
        _reservingLogic = reservingLogic;
        _pushSubsystem = pushSubsystem;

        // The same reader is later cast to IServerForChannelResolver for push cameras, so its
        // concrete type must keep implementing that interface.
        _channelsConfigReader = new ChannelsConfigReader(_commonConfigController);

        _rtChannels = new Dictionary<Guid, RealTimeCameraChannel>();
        // The scenario runner receives this manager, so scenario actions it runs can reach the
        // channels registered here.
        _scenarioRunner = new ScenarioRunner(this, channelAnalysersesController);
    }

    #endregion   

    #region Public methods

    /// <summary>
    /// Looks up the registry under both locks; the flag set inside the synchronized block is the
    /// value returned.
    /// </summary>
    public bool IsRealTimeCameraChannelExist(Guid channelId)
    {
        // Both locks are taken in the same order here as in every other registry access, _syncRoot
        // outer and the config block inner.
        lock (_syncRoot)
        {
            bool result = false;
            _commonConfigController.SynchronizedBlock(() =>
            {
                result = _rtChannels.ContainsKey(channelId);
            });

            return result;
        }
    }

    /// <summary>
    /// Returns null rather than throwing when the id is not registered, so callers must check the
    /// result.
    /// </summary>
    public RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId)
    {
        lock (_syncRoot)
        {
            RealTimeCameraChannel foundedChannel = null;
            _commonConfigController.SynchronizedBlock(() =>
            {
                if (_rtChannels.ContainsKey(channelId))
                {
                    foundedChannel = _rtChannels[channelId];
                }
            });

            return foundedChannel;
        }
    }

    /// <summary>
    /// Gives list of all real time channels (channels with video) in this service.
    /// </summary>
    /// <returns></returns>  
    public IEnumerable<RealTimeCameraChannel> GetAllRealTimeCameraChannels()
    {
        // Hands out a read-only copy of the values taken under the locks, so callers can enumerate
        // it while channels are added or removed.
        lock (_syncRoot)
        {
            ReadOnlyCollection<RealTimeCameraChannel> result = null;
            _commonConfigController.SynchronizedBlock(() =>
            {
                result = new ReadOnlyCollection<RealTimeCameraChannel>(_rtChannels.Values.ToList());
            });

            return result;
        }
    }

    /// <summary>
    /// Stops service for the specified channel.
    /// </summary>
    /// <param name="channelId">The channel id.</param>
    /// <exception cref="GardalorException"></exception> 
    public void RemoveRtChannel(Guid channelId)
    {
        // A missing channel throws before any event is raised or anything is torn down.
        if (!IsRealTimeCameraChannelExist(channelId))
        {
            throw new GardalorException($"Channel in common config with id {channelId} not exist in RealTimeCameraChannels collection");
        }

        // RtChannelRemoving fires while the channel is still registered and running, so handlers
        // can still reach it.
        RtChannelRemoving?.Invoke(channelId);

        // The analyser is removed outside the registry locks and before the channel itself is
        // disposed.
        if (_channelAnalysersController.HasChannelAnalyser(channelId))
        {
            _channelAnalysersController.RemoveChannelAnalyser(channelId);
        }

        // Dispose and removal happen inside one locked block, so no reader sees a disposed channel
        // still in the registry.
        lock (_syncRoot)
        {
            _commonConfigController.SynchronizedBlock(() =>
            {
                RealTimeCameraChannel channToDispose = _rtChannels[channelId];
                // SaveDisposeChannel swallows dispose errors, so the entry is removed even if
                // disposal throws.
                SaveDisposeChannel(channToDispose);
                _rtChannels.Remove(channelId);
            });
        }

        // RtChannelRemoved is raised only after the locks are released.
        RtChannelRemoved?.Invoke(channelId);
    }

    /// <summary>
    /// Stops services for all channels
    /// </summary>
    public void RemoveAllRtChannels()
    {
        // All Removing events are raised first, from a snapshot of ids, before any channel is torn
        // down.
        NotifyAllChannelsRemoving();

        List<Guid> removedChannelsIds = new List<Guid>();

        lock (_syncRoot)
        {
            _commonConfigController.SynchronizedBlock(() =>
            {
                // Iterates over a copy because entries are removed from the dictionary inside the
                // loop.
                foreach (RealTimeCameraChannel channel in new List<RealTimeCameraChannel>(_rtChannels.Values))
                {
                    if (_channelAnalysersController.HasChannelAnalyser(channel.ChannelId))
                    {
                        _channelAnalysersController.RemoveChannelAnalyser(channel.ChannelId);
                    }

                    SaveDisposeChannel(channel);
                    _rtChannels.Remove(channel.ChannelId);

                    removedChannelsIds.Add(channel.ChannelId);
                }

                // Leaves the registry empty once the loop ends.
                _rtChannels.Clear();
            });
        }

        // Removed events go out after the locks are released, one per id collected in the loop, in
        // the same order.
        foreach (Guid channelId in removedChannelsIds)
        {
            RtChannelRemoved?.Invoke(channelId);
        }
    }

    /// <summary>
    /// Channels added through this public entry point are always built as default, never reserved.
    /// </summary>
    public void AddRtChannel(Guid channelId)
    {
        AddRealTimeCameraChannel(channelId, ChannelInServerType.Default);
    }

    /// <summary>
    /// Starts reader and analyser for specified channel
    /// </summary>
    /// <param name="channelId">Id of channel</param>
    /// <exception cref="GardalorException"></exception> 
    public void StartRtChannel(Guid channelId)
    {
        // In replication mode no channel is stored, so start only touches the replicated analyser
        // and skips the config and registry checks.
        if (IsReplicationMode())
        {
            try
            {
                _channelAnalysersController.GetReplicatedChannelAnalyser(channelId).Start();
            }
            catch (GardalorException ex)
            {
                ErrorLog.LogException(ex, "Start channel analyser. Channel");
                // The original exception is logged and replaced by a generic one naming the
                // channel id.
                throw new GardalorException($"Channel cannot be started {channelId}");
            }

            // The started event is still raised for replicated channels, even though no channel
            // object exists for them.
            RtChannelStarted?.Invoke(channelId);


            return;
        }

        // A channel must be both present in the config and registered here; either missing throws
        // after a warning.
        ChannelFullConfig fullCfg = _channelsConfigReader.FindChannelConfig(channelId);
        if (fullCfg == null || !this.IsRealTimeCameraChannelExist(fullCfg.ChDef.Id))
        {

            ErrorLog.LogWarning("Start failed. RT channels not exist");
            throw new GardalorException($"Channel cannot be started {channelId}");
        }    

        SecChannel chDef = fullCfg.ChDef;

        // The channel object is fetched again rather than cached, since registration was checked
        // just above.
        RealTimeCameraChannel channel = this.GetRealTimeCameraChannel(channelId);
        ChannelAnalyser2 videoStreamAnalyser;
        if (_channelAnalysersController.IsReservedChannel(channelId))
        {
            // For a reserved channel nothing starts unless the reserve switch succeeds, and then
            // the method returns without raising RtChannelStarted.
            bool isReserveSwitched = _reservingLogic.StartReserveUnavailableServers(channelId);

            if (!isReserveSwitched) return;

            // The reserved analyser is only used once the reserve switch reports success.
            videoStreamAnalyser = _channelAnalysersController.GetReservedChannelAnalyser(channelId);
        }
        else
        {
            videoStreamAnalyser = _channelAnalysersController.GetChannelAnalyser(channelId);
        }

        // The analyser starts before the channel begins processing events or receiving frames.
        videoStreamAnalyser.Start();

        channel.StartEventsProcessing();

        // InitOneChannel disabled auto-start on all streams; here it is turned back on for both
        // video streams always, and for both sound streams only when sound is on.
        channel.EnableAutoStart(ChannelStreamTypes.MainVideo);
        channel.EnableAutoStart(ChannelStreamTypes.AlternativeVideo);
        if (chDef.IsSoundOn)
        {
            channel.EnableAutoStart(ChannelStreamTypes.MainSound);
            channel.EnableAutoStart(ChannelStreamTypes.AlternativeSound);
        }


        // Motion detection frames from the camera are received only when camera-side detection is
        // on; otherwise the stream is disabled outright, not just left idle.
        if (chDef.IsCamMDEnabled)
        {
            channel.StartReceivingFrames(ChannelStreamTypes.MotionDetection);
        }
        else
        {
            channel.DisableStreamType(ChannelStreamTypes.MotionDetection);
        }

        // Digital I/O follows the same rule: received when I/O processing is on, disabled
        // otherwise.
        if (chDef.IsIOProcessingOn)
        {
            channel.StartReceivingFrames(ChannelStreamTypes.IO);
        }
        else
        {
            channel.DisableStreamType(ChannelStreamTypes.IO);
        }

        // Counters pair the channel's performance counter with the analyser's status snapshot;
        // StopRtChannel deletes them again.
        ChannelStatusSnapshot statusSnapshot = videoStreamAnalyser.StatusSnapshot;
        ChannelPerformanceCounter performanceCounter = channel.RtChannelPerfomanceCounter;

        PerformanceRegistry.GetInstance().InitChannelCounters(channelId, performanceCounter, statusSnapshot);

        RtChannelStarted?.Invoke(channelId);
    }

    /// <summary>
    /// Stops RT channel with specified.
    /// </summary>
    /// <param name="channelId">Id of channel</param>
    /// <exception cref="GardalorException"></exception>
    public void StopRtChannel(Guid channelId)
    {
        // In replication mode the channel is not stored; as in StartRtChannel only the
        // replicated analyser is stopped.
        if (IsReplicationMode())
        {
            // Stopping pauses the alarm queue of the replicated analyser; RtChannelStoped is
            // raised without touching the registry.
            _channelAnalysersController.GetReplicatedChannelAnalyser(channelId).StopDevicesAndPutAlarmQueueToPause();
            RtChannelStoped?.Invoke(channelId);
            return;
        }

        // Same guard as in StartRtChannel: the channel must be in the config and registered, or
        // this throws.
        ChannelFullConfig chck = _channelsConfigReader.FindChannelConfig(channelId);
        if (chck == null || !IsRealTimeCameraChannelExist(chck.ChDef.Id))
        {

            ErrorLog.LogWarning($"Start failed. RT channel with id = {channelId} does not exist in Config");
            throw new GardalorException($"Channel with id = {channelId} cannot be stopped");
        }

        RealTimeCameraChannel channel = GetRealTimeCameraChannel(channelId);

        // Reserved channels are looked up through the reserved analyser, matching how
        // StartRtChannel chose it.
        bool isReservedChannel = _channelAnalysersController.IsReservedChannel(channelId);
        ChannelAnalyser2 analyser = isReservedChannel ? _channelAnalysersController.GetReservedChannelAnalyser(channelId) :
            _channelAnalysersController.GetChannelAnalyser(channelId);

        // Stop processing events on channel
        channel.StopEventsProcessing();

        // Shut down the channel
        channel.FullStopReceivingFrames();

        // A reserved analyser only stops taking decoded frames, while a default one stops its
        // devices and pauses its alarm queue.
        if (isReservedChannel)
        {
            analyser.StopSettingDecodedFrames();
        }
        else
        {
            analyser.StopDevicesAndPutAlarmQueueToPause();
        }

        // Removes the counters registered when the channel was started.
        PerformanceRegistry.GetInstance().DeleteChannel(channelId);

        RtChannelStoped?.Invoke(channelId);
    }

    #endregion

    #region Channel initialization methods

    /// <summary>
    /// Initializes objects for specified channel from common config
    /// This method does not start any of real time subsystems
    /// </summary>
    /// <param name="channelId"></param>
    /// <param name="channelType"></param>
    /// <exception cref="GardalorException"></exception>     
    internal void AddRealTimeCameraChannel(Guid channelId, ChannelInServerType channelType)
    {
        // A channel absent from the config fails before any object is created.
        ChannelFullConfig fullConfig = _channelsConfigReader.FindChannelConfig(channelId);
        if (fullConfig == null)
        {
            throw new GardalorException($"Config does not include channel with id = {channelId}");
        }

        try
        {
            // Any failure during initialization is wrapped, and RtChannelAdded is raised only after
            // it succeeds.
            InitOneChannel(fullConfig.ChDef, channelType == ChannelInServerType.Reserved);
        }
        catch (Exception ex)
        {
            throw new GardalorException($"Channel with id = {channelId} falied to initializing AS = {channelType}", ex);
        }

        // Subscribers are told only after InitOneChannel returned without throwing.
        RtChannelAdded?.Invoke(channelId);
    }

    private void InitOneChannel(SecChannel chDef, bool isReservedChannel)
    {
        // The channel object is created in every mode, but only outside replication mode is it
        // configured and stored.
        RealTimeCameraChannel channel = new RealTimeCameraChannel(true, true);
        // The event receiver starts at once, even in replication mode, because the analyser is
        // created over it in every mode.
        ServerEventReceiver undefinedReader = new ServerEventReceiver(chDef.Id);
        undefinedReader.Start();
        ServerCommandProcessor undefinedCommandSender = new ServerCommandProcessor(channel);
        undefinedCommandSender.IpDeviceCommandsService.EventReceiver = undefinedReader;

        // The channel is wired to handlers, camera service and identity only when not replicating;
        // in replication mode the analyser alone is used.
        if (!IsReplicationMode())
        {
            channel.EventHandlers = chDef.EventHandlers;
            channel.ScenarioActionRunner = _scenarioRunner.Run;

            ICameraServiceProvider cameraService;

            // Native push cameras get a service that goes through the push subsystem with the
            // channel's main and sub stream parameters; every other type is built by the device
            // registry.
            if (chDef.PushDeviceTypes == PushTypes.Native)
            {
                cameraService = new PushCameraServiceProvider((IServerForChannelResolver)_channelsConfigReader, _pushSubsystem, chDef.ExtractConnectionParameters(), chDef.ExtractSubStreamParameters());
            }
            else
            {
                cameraService = SecurityContextFactory.GetDeviceRegistry().ConstructCameraService(chDef);
            }


            channel.CameraService = cameraService;
            channel.ChDef = chDef;
            channel.EventReceiver = undefinedReader;
            channel.CommandProcessor = undefinedCommandSender;
            channel.ChannelId = chDef.Id;
            channel.Name = chDef.Name;

            if (chDef.IsPTZ)
            {
                // PTZ commands reach the camera through the service's PTZ controller, together
                // with the configured tours and rotation modes of both streams.
                undefinedCommandSender.IpDeviceCommandsService.SetPtzController(channel.CameraService.GetPtzController(),
                    chDef.PTZTours, chDef.MainStreamRotationMode, chDef.AltStreamRotationMode);
            }

            if (chDef.IsIOProcessingOn)
            {
                // Digital outputs are wired only when I/O processing is on, matching the I/O
                // stream handling in StartRtChannel.
                undefinedCommandSender.IpDeviceCommandsService.SetDigitalOutputsController(channel.CameraService.GetDigitalOutputsController());
            }

            // Capability updates are set from a single flag in the device type's capabilities; an
            // unregistered device type leaves the property at its default.
            if (SecurityContextFactory.GetDeviceRegistry().DeviceTypes.TryGetValue(chDef.DevTypeId, out DevType_RegInfo devTypeInfo))
            {
                channel.IsUpdateCapabilitiesEnabled = ((long)devTypeInfo.Capabilities & 256) != 0;
            }
        }

        // Replication overrides reserved: for example a reserved channel on a replicating server
        // gets an analyser of type Replication.
        ChannelInServerType videoAnalyserCreationType = ChannelInServerType.Default;
        if (isReservedChannel)
        {
            videoAnalyserCreationType = ChannelInServerType.Reserved;
        }

        if (IsReplicationMode())
        {
            videoAnalyserCreationType = ChannelInServerType.Replication;
        }

        // The analyser is created before the existing-channel check further down, so a re-added id
        // gets its new analyser first.
        ChannelAnalyser2 videoStreamAnalyser = _channelAnalysersController.CreateAndAddChannelAnalyser(chDef.Id, undefinedReader, videoAnalyserCreationType);

        // **** Reader settings ****
        if (!chDef.UseAlternativeStream)
        {
            // Without an alternative stream, archiving and analysis are forced to the main stream;
            // this writes into the passed config object itself.
            chDef.ArchiveStreamType = StreamTypes.Main;
            chDef.AnalyseStreamType = StreamTypes.Main;
        }

        // In replication mode the method stops here, so the channel is never stored or given
        // queues, decoding or plugins.
        if (IsReplicationMode())
        {
            return;
        }

        // The archive controller comes from the analyser, so archiving is driven by the analyser's
        // archive side.
        channel.ArchiveConroller = videoStreamAnalyser.GetArchiveController();
        // The channel records while its archive is on (its archive queues are attached below); clients read it in its state.
        channel.State.ArchiveRec = chDef.ArchiveEnabled;
        // Auto-start is disabled for these streams so nothing flows until StartRtChannel enables
        // the ones the config calls for.
        channel.DisableAutoStart(ChannelStreamTypes.MainVideo);
        channel.DisableAutoStart(ChannelStreamTypes.AlternativeVideo);
        channel.DisableAutoStart(ChannelStreamTypes.MainSound);
        channel.DisableAutoStart(ChannelStreamTypes.IO);
        channel.DisableAutoStart(ChannelStreamTypes.MotionDetection);

        // Software motion detection is computed once and reused for the decoding and sound queue
        // decisions below.
        bool isSoftwareMDEnabled = IsSoftwareMotionDetectorEnabled(chDef);
        bool isDecodedFramesNeeded = IsDecodedFramesNeeded(chDef);

        AnalyserFrameQueues frameQueues = videoStreamAnalyser.GetFrameQueues();

        // Archive queues are attached only when archiving is on at all.
        if (chDef.ArchiveEnabled)
        {
            // The main archive queue is attached when main is the archive stream, or when the
            // archive stream may be switched at run time.
            if (chDef.ArchiveStreamType == StreamTypes.Main || chDef.AllowChangeArchiveStream)
            {
                channel.AttachFrameQueue(ChannelStreamTypes.MainVideo, frameQueues.GetMainArchiveId(), frameQueues.MainArchVideoFrameQueue);
            }

            // For example, with an alternative stream, alternative archiving and no switching
            // allowed, only the alternative archive queue is attached.
            if (chDef.UseAlternativeStream)
            {
                if (chDef.ArchiveStreamType == StreamTypes.Alternative || chDef.AllowChangeArchiveStream)
                {
                    channel.AttachFrameQueue(ChannelStreamTypes.AlternativeVideo, frameQueues.GetAltArchiveId(), frameQueues.AltArchVideoFrameQueue);
                }
            }
        }

        // Decoding is set up only when software motion detection or an attached analyst needs
        // decoded images.
        if (isDecodedFramesNeeded)
        {
            // The request is keyed by the analyser's decoding consumer id and sized by its sink
            // buffer, then registered with that sink.
            DecodingRequest decodingRequest = new DecodingRequest(videoStreamAnalyser.DecodingConsumerId, VideoRequiredTypes.Image, videoStreamAnalyser.DecodingSink.BufferSize);
            decodingRequest.Parameters.AdditionalDecodingInfo = chDef.GetAdditionalDecodingInfo();
            ChannelAnalyser2.RegisterDecodingRequest(decodingRequest, videoStreamAnalyser.DecodingSink);

            IRawFramesProvider channelForDecoding = channel;
            // Reserved channels feed the decoder through a wrapper around the channel instead of
            // the channel directly.
            if (isReservedChannel)
            {
                channelForDecoding = new ReservedFramesProvider(channel);
            }

            // Decode the analysed stream
            ChannelStreamTypes tunnelType = chDef.AnalyseStreamType == StreamTypes.Main ? ChannelStreamTypes.MainVideo : ChannelStreamTypes.AlternativeVideo;
            // The decoder is fed from the stream being analysed: main video when the analyse
            // stream is Main, alternative video otherwise.
            videoStreamAnalyser.SyncDistributor = _frameDecodingService.CreateCpuSyncDistributor(channelForDecoding, tunnelType, decodingRequest);
        }

        // Sound is wired only when sound is on and the device type has a reference entry for the
        // main stream's format.
        if (chDef.IsSoundOn && SecurityContextFactory.GetDeviceRegistry().RtfrReferences[chDef.DevTypeId].ContainsKey(chDef.MainStreamSettings.StreamFormat))
        {
            MediaStream_Capabilities main = SecurityContextFactory.GetDeviceRegistry().RtfrReferences[chDef.DevTypeId][chDef.MainStreamSettings.StreamFormat].Capabilities;

            //Init Pcm decoding
            DecodingRequest pcmDecodingRequest = new DecodingRequest(videoStreamAnalyser.SoundProcessor.Id, VideoRequiredTypes.Undefined, 1);
            // The same PCM request, with a buffer size of 1, serves whichever sound stream is
            // chosen below.
            pcmDecodingRequest.Parameters.AdditionalDecodingInfo = chDef.GetAdditionalDecodingInfo();
            // Main sound is preferred when the main format supports it; the alternative stream is
            // tried only otherwise.
            if ((main.SupportedStreamTypes & ChannelStreamTypes.MainSound) != 0)
            {
                // Sound frames go to the analyser's queue only when archiving or software motion
                // detection needs them; decoding is attached in either case.
                if (chDef.ArchiveEnabled || isSoftwareMDEnabled)
                {
                    channel.AttachFrameQueue(ChannelStreamTypes.MainSound, videoStreamAnalyser.Id, videoStreamAnalyser.SoundFrameQueue);
                }

                CpuAsyncDistributor outputEngine = _frameDecodingService.CreateCpuAsyncDistributor(channel, ChannelStreamTypes.MainSound, pcmDecodingRequest);
                videoStreamAnalyser.SoundProcessor.AttachDistributor(outputEngine);
            }
            else
            {
                // Main sound is disabled before falling back to the alternative stream.
                channel.DisableStreamType(ChannelStreamTypes.MainSound);

                // If the alternative format has no reference entry, alternative sound is neither
                // wired nor disabled.
                if (SecurityContextFactory.GetDeviceRegistry().RtfrReferences[chDef.DevTypeId].ContainsKey(chDef.AlternativeStreamSettings.StreamFormat))
                {
                    //Init PCM decoding for the alt stream
                    if ((SecurityContextFactory.GetDeviceRegistry().RtfrReferences[chDef.DevTypeId][chDef.AlternativeStreamSettings.StreamFormat].Capabilities.SupportedStreamTypes & ChannelStreamTypes.AlternativeSound) != 0)
                    {
                        // Same queue rule as for main sound: archiving or software motion
                        // detection must need the frames.
                        if (chDef.ArchiveEnabled || isSoftwareMDEnabled)
                        {
                            channel.AttachFrameQueue(ChannelStreamTypes.AlternativeSound, videoStreamAnalyser.Id, videoStreamAnalyser.SoundFrameQueue);
                        }

                        CpuAsyncDistributor outputEngine = _frameDecodingService.CreateCpuAsyncDistributor(channel, ChannelStreamTypes.AlternativeSound, pcmDecodingRequest);
                        videoStreamAnalyser.SoundProcessor.AttachDistributor(outputEngine);
                    }
                    else
                    {
                        // An alternative format without sound support disables that stream.
                        channel.DisableStreamType(ChannelStreamTypes.AlternativeSound);
                    }
                }
            }
        }

        // The analyser's event queue is attached for every non-replicated channel, whatever the
        // stream setup.
        channel.AttachEventQueue(videoStreamAnalyser.Id, videoStreamAnalyser.EventQueue);
        // Processors no longer listed in the config are detached before the listed ones are
        // attached.
        channel.DetachNotActiveEventProcessors(chDef.AttachedEventProcessors);

        // Each listed plugin gets a settings object whose two parts start as null and are filled
        // from the channel and the common config when present.
        foreach (var pluginId in chDef.AttachedEventProcessors)
        {
            PluginSettings pluginSettings = new PluginSettings
            {
                channelSpecificSettings = null,
                generalSettings = null
            };
            // A deserialization failure is logged and the plugin is still attached; for example,
            // if only the general settings fail, it keeps its channel-specific settings and a null
            // general part.
            try
            {
                byte[] settings;
                if (chDef.EventProcessorsSettings.TryGetValue(pluginId, out settings))
                {
                    pluginSettings.channelSpecificSettings = SerializationHelper.Deserialize(settings);
                }
                // General settings come from the common config's plugin settings under the same
                // plugin id.
                CommonConfig commonConfig = _commonConfigController.GetCommonConfig();
                if (commonConfig.PluginSettings.TryGetValue(pluginId, out settings))
                {
                    pluginSettings.generalSettings = SerializationHelper.Deserialize(settings);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex, "LoadConfig");
            }
            channel.AttachEventProcessor(pluginId, pluginSettings);
        }

        // A channel with this id may already be registered: the old channel is stopped and
        // disposed (CreateAndAddChannelAnalyser has replaced its analyser) and the new one takes
        // its place.
        if (IsRealTimeCameraChannelExist(chDef.Id))
        {
            ErrorLog.LogWarning("Channel already exists, removing it");

            SaveDisposeChannel(GetRealTimeCameraChannel(chDef.Id));
        }

        // The new channel overwrites any entry under the same id by indexer assignment rather than
        // Add, so no duplicate-key exception occurs.
        lock (_syncRoot)
        {
            _commonConfigController.SynchronizedBlock(() =>
            {
                _rtChannels[chDef.Id] = channel;
            });
        }

        // PTZ state is restored only after the channel is registered.
        if (chDef.IsPTZ)
        {
            InitializePtzServiceFrom(undefinedCommandSender.IpDeviceCommandsService.GetPtzService(), chDef);
        }
    }

    /// <summary>
    /// Checks if Decoded frames are needed for this channel.
    /// It checks if software MD is enabled and if
    /// there is any analysts implemented in client
    /// application attached to the channel, requesting
    /// for decoded video frames.
    /// </summary>
    /// <returns></returns>
    private bool IsDecodedFramesNeeded(SecChannel chDef)
    {
        // If SoftwareMD is enabled, we need decoded frames.
        if (IsSoftwareMotionDetectorEnabled(chDef))
        {
            // Software motion detection alone is enough, so attached analysts are not checked in
            // that case.
            return true;
        }

        bool needDecodedFrames = false;
        // Analyst ids not known to the device registry are skipped.
        foreach (Guid analystId in chDef.AttachedAnalysts)
        {
            if (SecurityContextFactory.GetDeviceRegistry().Analysts.ContainsKey(analystId))
            {
                // Try to create an instance of the type
                try
                {
                    // The analyst type is instantiated only to ask whether it needs frames; a type
                    // that is not a VideoAnalyst yields null and is ignored.
                    VideoAnalyst analyst =
                        Activator.CreateInstance(SecurityContextFactory.GetDeviceRegistry().Analysts[analystId].AnalystType) as
                        VideoAnalyst;

                    // Any one analyst that needs frames makes the result true; the loop still
                    // visits the rest.
                    if (analyst != null && analyst.NeedVideoFrames())
                    {
                        needDecodedFrames = true;
                    }
                }
                catch (Exception)
                {
                    needDecodedFrames = true; // Supporting old realization 
                    ErrorLog.LogWarning("Unable to create video analyst instance");
                }
            }
        }

        return needDecodedFrames;
    }

    /// <summary>
    /// Initializes real ptz controller after loading from db
    /// </summary>
    /// <param name="ptzService">The PTZ service.</param>
    /// <param name="chDef">The chDef.</param>
    private void InitializePtzServiceFrom(PtzService ptzService, SecChannel chDef)
    {
        // 1 - Last Tour Position
        this._serverStatesManager.RequestSyncRegion(ServerStateAccess.Read, () =>
        {
            // Reads the stored analyser state of this channel under read access to restore the
            // last active tour.
            ServerStateSaveable iss = this._serverStatesManager.GetServerInstanceForStateSaving();

            ChannelAnalyserState acs = iss.GetChannelAnalyserState(chDef.Id);

            // An empty tour id means no tour was active, so nothing is restored.
            if (acs.ActiveTourId != Guid.Empty)
            {
                PtzTour tour = chDef.PTZTours.FirstOrDefault(x => x.Id == acs.ActiveTourId);

                if (tour == null)
                {
                    // A stored tour that is no longer in the channel's config is ignored; this
                    // return only leaves the lambda.
                    return;
                }

                ptzService.SetPositionTour(tour.Id, acs.LastTourPosition, false);
            }
        });


        // Every later position change is written back under write access, keyed by the channel id
        // captured here.
        ptzService.ServerPosChange += (sender, args) =>
        {
            this._serverStatesManager.RequestSyncRegion(ServerStateAccess.Write, () =>
            {
                ServerStateSaveable iss = this._serverStatesManager.GetServerInstanceForStateSaving();

                iss.GetChannelAnalyserState(chDef.Id).LastTourPosition = args.GetLastTouredPosition();
            });
        };

        // Tour changes are saved the same way, so the next initialization can restore the tour
        // together with its last position.
        ptzService.ServerTourChange += (sender, args) =>
        {
            this._serverStatesManager.RequestSyncRegion(ServerStateAccess.Write, () =>
            {
                ServerStateSaveable iss = this._serverStatesManager.GetServerInstanceForStateSaving();

                iss.GetChannelAnalyserState(chDef.Id).ActiveTourId = args.GetLastTourId();
            });
        };
    }

    /// <summary>
    /// Stops and disposes specified camera channel when reinitializing or closing.
    /// </summary>
    /// <param name="channel">The channel.</param>
    private void SaveDisposeChannel(RealTimeCameraChannel channel)
    {
        // Events and frames are stopped before disposing; these two calls are not inside the try,
        // so their exceptions reach the caller.
        channel.StopEventsProcessing();
        channel.FullStopReceivingFrames();

        // Dispose errors are logged and swallowed so that removal and replacement can go on.
        try
        {
            channel.Dispose();
        }
        catch (Exception ex)
        {
            ErrorLog.LogException(ex, $"{GetType().Name}. Unable to dispose channel");
        }
    }

    /// <summary>
    /// Is the server in replication mode?
    /// </summary>
    /// <returns></returns>
    private bool IsReplicationMode()
    {
        // Mode is read from the event distributor on every call, not cached, so each check
        // reflects the current setting.
        return EventDistributor.IsReplicationEnabled();
    }

    /// <summary>
    /// Determines whether [is software motion detector enabled] [the specified sec ch].
    /// </summary>
    /// <param name="secCh">The sec ch.</param>
    /// <returns></returns>
    private bool IsSoftwareMotionDetectorEnabled(SecChannel secCh)
    {
        // True only when motion detection is on and the camera does not do it: for example MD on
        // with camera MD off gives true, both on gives false.
        return secCh.IsMotionDetectorEnabled && !secCh.IsCamMDEnabled;
    }

    #endregion

    # region Private methods

    /// <summary>
    /// Notifies subscribers that every existing channel is about to be removed.
    /// </summary>
    private void NotifyAllChannelsRemoving()
    {
        // Ids are copied under the locks so the Removing events can be raised after the locks are
        // released.
        List<Guid> removedChannelIds = new List<Guid>();

        lock (_syncRoot)
        {
            _commonConfigController.SynchronizedBlock(() =>
            {
                // With no channels the list stays empty and no event is raised.
                if (!_rtChannels.Values.Any())
                {
                    return;
                }

                IEnumerable<Guid> channelIds = _rtChannels.Values.Select(channel => channel.ChannelId);
                removedChannelIds.AddRange(channelIds);
            });
        }

        // Events go out in the order the ids were read from the dictionary.
        foreach (Guid channelId in removedChannelIds)
        {
            RtChannelRemoving?.Invoke(channelId);
        }
    }
    #endregion
}
