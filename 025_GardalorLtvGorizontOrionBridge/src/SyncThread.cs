#region using directives

using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.OrionCOMBridge;
using Gardalor.OrionCOMPacket;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

#endregion

namespace Gardalor.LtvGorizontOrionBridge
{
    public partial class SyncThread
        : IService, IConfigurationProvider, IRtChannelsProvider
    {
        #region const

        /// <summary>
        /// Collaborators supplied by the constructor; the common config controller also raises
        /// ConfigOnServerChangedCritical, which SyncThreadFunc subscribes to once configuration is
        /// loaded and Stop unsubscribes from.
        /// </summary>
        private readonly ICommonConfigController _commonConfigController;
        private readonly IArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly IMultiServerConfigReader _multiServerConfigReader;
        private readonly IFrameDecodingService _frameDecodingService;

        #endregion

        #region vars

        /// <summary>
        /// CreateAndShowMonitor and GetNextMontiorPosition reach the channel list and the monitor
        /// dictionary through this static rather than through this, so it has to refer to the
        /// running instance when they are called.
        /// </summary>
        public static SyncThread Instance;

        /// <summary>
        /// Key passed to both AttachEventQueue and DetachEventQueue, so that Detach and
        /// OnConnectorIsChanged detach the same attachment this object made.
        /// </summary>
        private readonly Guid _syncThreadId = Guid.NewGuid();

        /// <summary>
        /// One queue for both directions: EventFromOrion items come from the bridge callback and
        /// EventToOrion items from OnConnectorIsChanged; only the loop in SyncThreadFunc takes
        /// items out, so handling is serialized on the sync thread.
        /// </summary>
        private readonly DataQueue<InternalEvent> _eventsQueue = new DataQueue<InternalEvent>(256);

        /// <summary>
        /// Written by the sync thread and by Detach, which Stop may run on another thread, hence
        /// volatile; it becomes true after the ClientInfoQuery handshake, and while it is false any
        /// dequeued EventToOrion is dropped instead of being sent.
        /// </summary>
        private volatile bool _orionIsReadyToGetDatagrams;
        /// <summary>
        /// Open monitor windows keyed by channel id; the dictionary object itself serves as the
        /// lock, and it is only changed inside dispatcher callbacks.
        /// </summary>
        private Dictionary<Guid, VideoViewForm> _activeMonitors = new Dictionary<Guid, VideoViewForm>();

        /// <summary>
        /// Camera states keyed by the index of the camera in Settings.LtvGorizontIds and OrionIds,
        /// not by the Orion camera number; lookups always go through OrionIds.IndexOf first, and
        /// the dictionary is also its own lock.
        /// </summary>
        private readonly Dictionary<int, OrionCameraState> _orionCamerasStates = new Dictionary<int, OrionCameraState>();
        /// <summary>
        /// Pixel offset for cascading windows once the tiled layout runs out of screen;
        /// GetNextMontiorPosition raises it by 39, while HideMonitor and OnMonitorClosed lower it
        /// by 39 with a floor of 0.
        /// </summary>
        private int _monitorPositionOffset;
        private Thread _syncThread;

        /// <summary>
        /// Its synchronization context is where the channel event queue delivers notifications to
        /// OnRealTimeChannelEvent.
        /// </summary>
        private readonly IInvocationContext _context;
        /// <summary>
        /// Snapshot taken in OnConfigurationReceived; OnLtvGorizontConfigChanged compares fresh
        /// configuration against its Id and RevId.
        /// </summary>
        private CommonConfig _cmnConf;

        /// <summary>
        /// Shared real-time channels keyed by channel id, at most one per id; Detach clears it, and
        /// some callers lock on the dictionary itself.
        /// </summary>
        private Dictionary<Guid, RealTimeCameraChannel> _channelsList = new Dictionary<Guid, RealTimeCameraChannel>();

        private readonly IClientRealTimeSystemEventsChannel _clientRealTimeSystemEventsChannel = new ClientRealTimeSystemEventsChannel();

        /// <summary>
        /// A single queue attached to every channel in _channelsList, so events from all cameras
        /// arrive through one notification callback.
        /// </summary>
        private readonly ChannelEventQueue _channelsEventQueue = new ChannelEventQueue(8192);

        #endregion

        #region events

        public event Action<Guid> RtChannelAdded;

        public event Action<Guid> RtChannelRemoving;

        public event Action<Guid> RtChannelRemoved;

        public event Action<Guid> RtChannelStoped;

        public event Action<Guid> RtChannelStarted;

        #endregion

        /// <summary>
        /// Registers the instance as a configuration provider, prepares the invocation context that
        /// delivers channel events, and subscribes to common-config change events; the thread
        /// itself is not started here.
        /// </summary>
        public SyncThread(ICommonConfigController commonConfigController, IArchiveFramesReceiverFabric archiveFramesReceiverFabric,
                            IChannelsConfigReader channelsConfigReader, IMultiServerConfigReader multiServerConfigReader)
        {
            _commonConfigController = commonConfigController;
            _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
            _channelsConfigReader = channelsConfigReader;
            _multiServerConfigReader = multiServerConfigReader;
            _monitorPositionOffset = 0;
            ConfigurationProviders.Register(this);
            var invos = ServiceLocator.GetInstance().GetInvocationService();
            _context = invos.CreateContext();

            // The context has to be initialized before its synchronization context is requested on
            // the next line.
            _context.Initialize();
            _channelsEventQueue.SetNotifyData(_context.GetSynchronizationContext(), OnRealTimeChannelEvent, false);

            // A fixed subscriber id; unsubscribing first means a second construction replaces the
            // earlier handler instead of adding another one under the same id.
            var subscriberId = new Guid("{606DD64D-1F2E-4845-835E-E60F9F5BF796}");
            RealTimeSystemEventsChannel.UnsubscribeEvents(subscriberId);

            // The selective filter passes only events whose type GUID is that of
            // CmnConfigChangedEvent.
            RealTimeSystemEventsChannel.SubscribeEvents(subscriberId,
                new SystemEventsSubscriber(
                    SelectedItems<Guid>.CreateSelective(typeof (CmnConfigChangedEvent).GUID),
                    CmnConfigChangeEventHandler));

        }

        /// <summary>
        /// Any raw event that is not a CmnConfigChangedEvent makes the cast yield null and is
        /// ignored; a matching event is forwarded to the controller as a critical change.
        /// </summary>
        private void CmnConfigChangeEventHandler(object sender, NewChannelEventEventArgs ea)
        {
            var @event = ea.ChEvent.RawEvent as CmnConfigChangedEvent;

            if (@event != null)
            {
                _commonConfigController.OnConfigChangedCritical();
            }
        }

        /// <summary>
        /// Exposes the live dictionary that the monitor methods lock on; code that uses it from
        /// outside should take the same lock, and replacing it through the setter changes the lock
        /// object as well.
        /// </summary>
        public Dictionary<Guid, VideoViewForm> ActiveMonitors
        {
            get { return _activeMonitors; }
            set { _activeMonitors = value; }
        }

        /// <summary>
        /// Invoked through OrionBridge.OnDisconnectedHandler; Restart only queues Stop and Start on
        /// the dispatcher, so this handler returns without waiting for the restart.
        /// </summary>
        private void OnOrionDisconnected()
        {
            Trace.Message("Разорвано подключение с Орионом");
            Restart();
        }

        /// <summary>
        /// Runs on the bridge's receiving side and only enqueues the datagram, so replies are
        /// produced in arrival order by the sync thread loop.
        /// </summary>
        private void OnPacketFromOrion(OrionDatagram datagram)
        {
            Trace.Message("Получена датаграмма от Ориона: " + datagram.Opcode);
            _eventsQueue.Enqueue(new EventFromOrion(datagram));
        }

        /// <summary>
        /// Returns at once, because the work runs later on the WPF dispatcher. A visible window for
        /// the channel is restored, set to the requested Topmost and activated; otherwise a new
        /// window is created and given its own channel, and the shared list is first made to hold a
        /// channel for that id.
        /// </summary>
        public void CreateAndShowMonitor(Guid channelId, bool topmost)
        {
            CallbackDelegate action =
                () =>
                    {
                        try
                        {
                            lock (_activeMonitors)
                            {
                                VideoViewForm newMonitor;
                                // An entry whose window is no longer visible is dropped and
                                // replaced by a new window below.
                                if (_activeMonitors.ContainsKey(channelId))
                                {
                                    newMonitor = _activeMonitors[channelId];
                                    if (newMonitor.IsVisible)
                                    {
                                        newMonitor.WindowState = System.Windows.WindowState.Normal;
                                        newMonitor.Topmost = topmost;
                                        newMonitor.Activate();
                                        return;
                                    }

                                    _activeMonitors.Remove(channelId);
                                }

                                // The window is added before Show, so GetNextMontiorPosition sees
                                // it as the last entry and treats the entry before it as the
                                // previous window.
                                newMonitor = new VideoViewForm(_archiveFramesReceiverFabric, _channelsConfigReader, _multiServerConfigReader);
                                _activeMonitors.Add(channelId, newMonitor);

                                RealTimeCameraChannel rtChannel;
                                lock (_channelsList)
                                {
                                    // The shared list keeps one channel per id created with true;
                                    // the window gets a separate channel created with false, which
                                    // is not stored in the list.
                                    if (!_channelsList.ContainsKey(channelId))
                                    {
                                        rtChannel = LtvGorizontBridge.Instance.CreateRealTimeCameraChannel(channelId, true);
                                        Instance.ChannelsList.Add(channelId, rtChannel);
                                    }
                                }

                                var future = LtvGorizontBridge.Instance.CreateRealTimeCameraChannel(channelId, false);
                                newMonitor.SetRtChannel(future);

                                newMonitor.Topmost = topmost;
                                newMonitor.Show();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while building or showing the window is traced and
                            // swallowed, so the caller never sees it.
                            Trace.Exception(ex);
                        }
                    };
            System.Windows.Application.Current.Dispatcher.BeginInvoke(action, SDKCommon.DefaultPluginDispatcherPriority, null);
        }

        /// <summary>
        /// Runs on the dispatcher and does nothing for a channel without a window; otherwise it
        /// closes the window and removes it from the dictionary.
        /// </summary>
        public void HideMonitor(Guid channelId)
        {
            CallbackDelegate action =
                () =>
                    {
                        try
                        {
                            lock (_activeMonitors)
                            {
                                VideoViewForm monitor;
                                if (!_activeMonitors.TryGetValue(channelId, out monitor))
                                {
                                    return;
                                }

                                // A Top that is a multiple of the current offset marks the window
                                // as part of the cascade, so the offset steps back; e.g. an offset
                                // of 78 and a Top of 78 leave the offset at 39, and it never goes
                                // below 0.
                                if (monitor.Top%_monitorPositionOffset == 0)
                                {
                                    _monitorPositionOffset -= 39;
                                    if (_monitorPositionOffset < 0)
                                    {
                                        _monitorPositionOffset = 0;
                                    }
                                }
                                monitor.Close();
                                _activeMonitors.Remove(channelId);
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.Exception(ex);
                        }
                    };

            System.Windows.Application.Current.Dispatcher.BeginInvoke(action, SDKCommon.DefaultPluginDispatcherPriority, null);
        }

        /// <summary>
        /// Same cascade bookkeeping as HideMonitor, but it does not close the window; after
        /// removing the entry it prunes channels that have no Orion mapping.
        /// </summary>
        public void OnMonitorClosed(Guid channelId)
        {
            CallbackDelegate action =
                () =>
                    {
                        try
                        {
                            lock (_activeMonitors)
                            {
                                if (!_activeMonitors.ContainsKey(channelId))
                                {
                                    return;
                                }
                                var monitor = _activeMonitors[channelId];
                                // Если ставили в стопку
                                if (monitor.Top%_monitorPositionOffset == 0)
                                {
                                    _monitorPositionOffset -= 39;
                                    if (_monitorPositionOffset < 0)
                                        _monitorPositionOffset = 0;
                                }
                                _activeMonitors.Remove(channelId);
                                CheckAndRemoveRTChannels();
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.Exception(ex);
                        }
                    };

            System.Windows.Application.Current.Dispatcher.BeginInvoke(action, SDKCommon.DefaultPluginDispatcherPriority, null);
        }

        #region SyncThread

        /// <summary>
        /// Restarts only when both Id and RevId differ from the snapshot; a new revision with the
        /// same Id, or a new Id with the same revision, is ignored. It is subscribed only after
        /// OnConfigurationReceived has set _cmnConf.
        /// </summary>
        private void OnLtvGorizontConfigChanged()
        {
            var newCmnConfig = ((ICommonConfigReader) _commonConfigController).GetCommonConfig();
            if (newCmnConfig.Id == _cmnConf.Id)
                return;
            if (newCmnConfig.RevId == _cmnConf.RevId)
                return;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                               {
                                   // The full Stop/Start sequence is queued on the dispatcher; the
                                   // status display is switched off during the restart and
                                   // switched back on afterwards.
                                   Kostyl.SetSyncThreadStatus(SyncThreadStatus.ConfigurationChanged);
                                   Trace.Message("Изменилась конфигурация LtvGorizont, глобальный рестарт...");
                                   ThreadUtils.SleepSmart(1000);
                                   Kostyl.ShowCurrentStatus = false;
                                   Stop();
                                   Start();
                                   Kostyl.ShowCurrentStatus = true;
                               }),
                SDKCommon.DefaultPluginDispatcherPriority, null);
        }

        /// <summary>
        /// Logs in with the configured server address and credentials, removes channel permissions
        /// from the user group, and brings the parallel id lists into line with the server's
        /// channel configuration, saving them only when something changed.
        /// </summary>
        private void OnConfigurationReceived()
        {
            try
            {
                int port;
                if (!Int32.TryParse(Settings.Instance.ServerPort, out port))
                {
                    // A missing or non-numeric ServerPort setting falls back to 8080.
                    port = 8080;
                }
                _cmnConf = Loader.ClientCmnConfig;
                UserSession.Login(new UserCredentials(Settings.Instance.ServerIP, port,
                                                      Settings.Instance.UserName,
                                                      Settings.Instance.UserPasswordHash,
                                                      UserType.Normal));
                UserSession.CurrentUser.Group.CanChangeChannelMode = false;
                UserSession.CurrentUser.Group.CanManageRec = false;

                lock (Settings.Instance.LtvGorizontIds)
                {
                    bool hasChanges = false;
                    // The index advances only when an entry is kept, because RemoveAt shifts later
                    // entries down; the same index is removed from both lists so they stay paired.
                    for (int i = 0; i < Settings.Instance.LtvGorizontIds.Count;)
                    {
                        var ltvGorizontId = Settings.Instance.LtvGorizontIds[i];
                        var ch = Loader.ClientCmnConfig.ChannelsConfig.GetChannel(ltvGorizontId);
                        if ((ch == null) || (ch.IsDisabled))
                        {
                            Settings.Instance.OrionIds.RemoveAt(i);
                            Settings.Instance.LtvGorizontIds.RemoveAt(i);
                            hasChanges = true;
                        }
                        else
                        {
                            i++;
                        }
                    }

                    // Проверяем что в списке указаны все активные каналы с компьютера
                    foreach (var ch in Loader.ClientCmnConfig.ChannelsConfig.SecChannels)
                    {
                        // Every enabled channel missing from the list is appended with an Orion id
                        // of -1, so it is listed but unmapped until a mapping is set.
                        if ((Settings.Instance.LtvGorizontIds.IndexOf(ch.Id) == -1) && (!ch.IsDisabled))
                        {
                            Settings.Instance.LtvGorizontIds.Add(ch.Id);
                            Settings.Instance.OrionIds.Add(-1);
                            hasChanges = true;
                        }
                    }

                    if (hasChanges)
                    {
                        Trace.Message("Необходимо пересохранение настроек...");
                        Settings.Instance.SaveSettings();
                        Trace.Message("ok");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures, including a failed login, are traced and swallowed, so SyncThreadFunc
                // carries on with whatever state was reached.
                Trace.Exception(ex);
            }
        }

        /// <summary>
        /// Blocks the sync thread with a one-second pause between attempts and no retry limit; only
        /// a successful Connect or the thread being interrupted or aborted ends the wait.
        /// </summary>
        private void WaitConnectionWithOrion()
        {
            Trace.Message("Установление COM-моста с Орионом...");
            Kostyl.SetSyncThreadStatus(SyncThreadStatus.ConnectingToOrion);
            while (!OrionBridge.Instance.Connect(Settings.Instance.OrionServerUrl))
            {
                ThreadUtils.SleepSmart(1000);
            }
            Trace.Message("ок");
        }

        /// <summary>
        /// Chooses the local address to report to Orion: a parseable IpAddress setting wins; when
        /// OrionConnectLocal is false it is loopback; otherwise it is the host address, or
        /// loopback, with the longest leading run of bytes equal to Orion's.
        /// </summary>
        private IPAddress CalcBestIPAddress(IPAddress orionIp)
        {
            try
            {
                IPAddress customIp;
                if (!string.IsNullOrEmpty(Settings.Instance.IpAddress))
                {
                    if (IPAddress.TryParse(Settings.Instance.IpAddress, out customIp))
                        return customIp;
                }

                if (!Settings.Instance.OrionConnectLocal)
                    return IPAddress.Loopback;

                var hostAddresses = Dns.GetHostAddresses(Dns.GetHostName());
                var addresses = new IPAddress[hostAddresses.Length + 1];

                // Loopback is appended after the host's own addresses, so it wins only if it
                // matches more leading bytes than every earlier address.
                Array.Copy(hostAddresses, addresses, hostAddresses.Length);
                addresses[hostAddresses.Length] = IPAddress.Loopback;

                var oip = orionIp.GetAddressBytes();

                var maxI = 0;
                int maxMatches = 0;
                for (int i = 0; i < addresses.Length; i++)
                {
                    var ip = addresses[i].GetAddressBytes();

                    int j;
                    for (j = 0; j < oip.Length; j++)
                    {
                        if (ip[j] != oip[j])
                            break;
                    }

                    if (j > maxMatches)
                    {
                        maxI = i;
                        maxMatches = j;
                    }
                }

                return addresses[maxI];
            }
            catch (Exception)
            {
            }

            // Any exception during resolution or comparison ends in loopback.
            return IPAddress.Loopback;
        }

        /// <summary>
        /// Body of the sync thread. Each step blocks until it succeeds: configuration, channel
        /// creation, waiting for camera states, waiting for a mapping, connecting to Orion, and
        /// then the event loop, which runs until the thread is interrupted or aborted.
        /// </summary>
        private void SyncThreadFunc()
        {
            try
            {
                // Clears channels, states, queued events and any Orion connection left from a
                // previous run before anything is rebuilt.
                Detach();

                Kostyl.SetSyncThreadStatus(SyncThreadStatus.GettingConfiguration);
                Trace.Message("Получение конфигурации...");
                // Retries every 500 ms with no limit until the server returns configuration.
                while (!LtvGorizontBridge.Instance.GetConfigFromServer())
                {
                    ThreadUtils.SleepSmart(500);
                }
                OnConfigurationReceived();
                // Subscribed only after _cmnConf is set, because the handler compares against it.
                _commonConfigController.ConfigOnServerChangedCritical += OnLtvGorizontConfigChanged;
                Trace.Message("ок");
                Trace.Message("Получение инфо-каналов...");
                Loader.LoadInfoChannels(AuthInfo.CreateFromStrings(Settings.Instance.UserName, Settings.Instance.UserPasswordHash));
                Trace.Message("ок");

                Trace.Message("Создание каналов реального времени...");
                var idsToRemove = new List<Guid>();
                var mayBe = 0;
                // Unmapped entries (-1) get no channel; a channel that comes back null marks its
                // id for removal from the settings, and an exception skips only that entry.
                for (int i = 0; i < Settings.Instance.LtvGorizontIds.Count; i++)
                {
                    try
                    {
                        var id = Settings.Instance.LtvGorizontIds[i];
                        var failId = Settings.Instance.OrionIds[i];
                        if (failId == -1)
                            continue;
                        RealTimeCameraChannel channel = LtvGorizontBridge.Instance.CreateRealTimeCameraChannel(id, true);
                        if (channel == null)
                        {
                            idsToRemove.Add(id);
                            continue;
                        }
                        // Counts the channels actually created; the wait below expects this many
                        // camera states.
                        mayBe++;
                        _channelsList.Add(channel.ChannelId, channel);

                    }
                    catch (Exception ex)
                    {
                        Trace.Exception(ex);
                    }
                }

                if (idsToRemove.Count != 0)
                {
                    Trace.Message("Обнаружен список каналов для удаления. Выполняем удаление...");
                    foreach (var id in idsToRemove)
                    {
                        int index = Settings.Instance.LtvGorizontIds.IndexOf(id);
                        Settings.Instance.LtvGorizontIds.Remove(id);
                        if (index != -1)
                            Settings.Instance.OrionIds.RemoveAt(index);
                    }
                    Settings.Instance.SaveSettings();
                    Trace.Message("ok");
                }

                Trace.Message("Запуск каналов реального времени...");
                foreach (var rtcamerachannel in _channelsList.Values)
                {
                    rtcamerachannel.AttachEventQueue(_syncThreadId, _channelsEventQueue);
                }

                // Waits up to 60 seconds, checking every second, for one camera state per created
                // channel, then continues either way; subtracting tick counts keeps the elapsed
                // time correct even when TickCount wraps.
                var startTick = Environment.TickCount;
                while (Environment.TickCount - startTick < 60000)
                {
                    lock (_orionCamerasStates)
                    {
                        if (_orionCamerasStates.Count == mayBe)
                            break;
                    }
                    ThreadUtils.SleepSmart(1000);
                }

                Trace.Message("ок");
                SettingsForm.Instance.OnConfigurationReceived();

                Trace.Message("Проверка конфигурации...");
                bool hasSomeMapping = false;
                // Waits with no time limit until at least one entry in OrionIds is mapped,
                // re-reading the list under its lock every 500 ms.
                while (!hasSomeMapping)
                {
                    lock (Settings.Instance.LtvGorizontIds)
                    {
                        for (int i = 0; i < Settings.Instance.OrionIds.Count; i++)
                        {
                            if (Settings.Instance.OrionIds[i] != -1)
                            {
                                hasSomeMapping = true;
                                break;
                            }
                        }
                    }

                    Kostyl.SetSyncThreadStatus(SyncThreadStatus.WaitingForSettings);
                    ThreadUtils.SleepSmart(500);
                }
                Trace.Message("ок");

                // A new bridge is created on every run, so its handlers always call this instance.
                OrionBridge.Instance = new OrionBridge
                                           {
                                               OnDisconnectedHandler = OnOrionDisconnected,
                                               OnEventReceivedHandler = OnPacketFromOrion
                                           };

                WaitConnectionWithOrion();
                Kostyl.SetSyncThreadStatus(SyncThreadStatus.Active);

                while (true)
                {
                    // Dequeue returns null after 500 ms without an event, and the loop simply
                    // waits again.
                    InternalEvent ievent = _eventsQueue.Dequeue(500);
                    if (ievent == null)
                    {
                        continue;
                    }

                    if (ievent is EventFromOrion)
                    {
                        var datagram = ((EventFromOrion) ievent).Datagram;
                        switch (datagram.Opcode)
                        {
                            // Handshake: the local address is picked relative to the address Orion
                            // sent from, Orion gets a reply, and from then on queued outgoing
                            // datagrams are sent.
                            case OrionOpcode.ClientInfoQuery:
                                Trace.Message("Адрес Ориона: " + datagram.SourceAddress);
                                OrionBridge.Instance.OwnIPAddress = CalcBestIPAddress(datagram.SourceAddress);
                                Trace.Message("Расчетный IP: " + OrionBridge.Instance.OwnIPAddress);
                                OrionBridge.Instance.Send(new OrionDatagram(OrionOpcode.ClientInfoResponse));
                                _orionIsReadyToGetDatagrams = true;
                                break;

                            case OrionOpcode.CmdExecConfirm:
                                // здесь не реагируем. Орион у на просто передает наш UDP-пакет дальше по своим назначениям
                                break;

                            case OrionOpcode.ClientInfoResponse:
                                // здесь мы не обрабатываем данный ответ
                                break;

                            // Only packets at even positions are read. Each packet's CameraID is
                            // an Orion monitor number, turned into a channel id through its index
                            // in OrionIds; unknown numbers are traced and skipped, and one
                            // confirmation is sent after all packets.
                            case OrionOpcode.MonitorCmd:
                            {
                                for (var i = 0; i < datagram.Packets.Length; i += 2)
                                {
                                    var packet = datagram.Packets[i];
                                    Guid id;
                                    lock (Settings.Instance.LtvGorizontIds)
                                    {
                                        var orionId = Settings.Instance.OrionIds.IndexOf(packet.CameraID);
                                        if (orionId == -1)
                                        {
                                            Trace.Message(string.Format("Передан неверный номер монитора {0}", packet.CameraID));
                                            continue;
                                        }

                                        id = Settings.Instance.LtvGorizontIds[orionId];
                                    }
                                    // Show goes either to the alarm monitor or to an own window,
                                    // depending on MonitorsShowType, while hide applies only in
                                    // the InOwnWindow mode.
                                    if (packet.EventType == OrionCameraEvent.OnShowMonitor)
                                    {
                                        if (Settings.Instance.MonitorsShowType == MonitorsShowType.InAlarmMonitor)
                                        {
                                            LtvGorizontBridge.Instance.ShowInAlarmMonitorRequest(id);
                                        }
                                        else
                                        {
                                            CreateAndShowMonitor(id, true);
                                        }
                                    }
                                    else if ((packet.EventType == OrionCameraEvent.OnHideMonitor) &&
                                             (Settings.Instance.MonitorsShowType == MonitorsShowType.InOwnWindow))
                                    {
                                        HideMonitor(id);
                                    }
                                }

                                OrionBridge.Instance.Send(new OrionDatagram(OrionOpcode.CmdExecConfirm));
                                break;
                            }

                            case OrionOpcode.CameraCmd:
                            {
                                // The settings list lock is taken before the camera state lock,
                                // the same order used in CameraStateQuery and
                                // OnConnectorIsChanged.
                                lock (Settings.Instance.LtvGorizontIds)
                                {
                                    lock (_orionCamerasStates)
                                    {
                                        // Each command gets its own reply datagram; pIndex
                                        // advances by one packet, or by two for a preset command.
                                        for (var pIndex = 0; pIndex < datagram.Packets.Length;)
                                        {
                                            var evt = datagram.Packets[pIndex].EventType;
                                            var cameraId = datagram.Packets[pIndex].CameraID;
                                            int orionPresetId = -1;
                                            // A preset command always takes its preset number from
                                            // the CameraID of packet 0 and the camera from packet
                                            // 1; e.g. packets 5 and 12 set preset 5 on Orion
                                            // camera 12. With fewer than two packets an error is
                                            // sent and the loop ends.
                                            if(evt == OrionCameraEvent.OnPTZCommand) {
                                                if (datagram.Packets.Length < 2)
                                                {
                                                    OrionBridge.Instance.Send(new OrionDatagram(OrionOpcode.CmdExecError));
                                                    break;
                                                }
                                                cameraId = datagram.Packets[1].CameraID;
                                                orionPresetId = datagram.Packets[0].CameraID;
                                                pIndex += 2;
                                            } else {
                                                pIndex++;
                                            }
                                            var orionId = Settings.Instance.OrionIds.IndexOf(cameraId);
                                            OrionDatagram resp;

                                            // An unmapped camera, or one with no recorded state,
                                            // is answered with CmdExecError.
                                            if ((orionId == -1) || !_orionCamerasStates.ContainsKey(orionId))
                                            {
                                                resp = new OrionDatagram(OrionOpcode.CmdExecError);
                                            }
                                            else
                                            {
                                                var state = _orionCamerasStates[orionId];

                                                resp = new OrionDatagram(OrionOpcode.ClientEvent);
                                                // Enabling motion detection sets the flag and echoes
                                                // the event; disabling also sends an alarm-end
                                                // packet before the disable packet.
                                                if (evt == OrionCameraEvent.EnableMDetector)
                                                {
                                                    state.Settings.IsMDEnabled = true;
                                                    resp.AddPacket(
                                                        new OrionEventPacket(cameraId, OrionCameraEvent.EnableMDetector,
                                                                             DateTime.Now));
                                                }
                                                else if (evt == OrionCameraEvent.DisableMDetector)
                                                {
                                                    state.Settings.IsMDEnabled = false;
                                                    resp.AddPacket(new OrionEventPacket(cameraId, OrionCameraEvent.OnMDetectorAlarmEnd,
                                                                                        DateTime.Now));
                                                    resp.AddPacket(
                                                        new OrionEventPacket(cameraId, OrionCameraEvent.DisableMDetector, DateTime.Now));
                                                }
                                                else if ((evt == OrionCameraEvent.OnCameraRecordBegin) ||
                                                         (evt == OrionCameraEvent.OnCameraRecordEnd))
                                                {
                                                    // Recording is switched through the bridge; success
                                                    // echoes the event, failure replaces the whole reply
                                                    // with CmdExecError.
                                                    bool enable = evt == OrionCameraEvent.OnCameraRecordBegin;
                                                    var id = Settings.Instance.LtvGorizontIds[orionId];
                                                    if (LtvGorizontBridge.Instance.SwitchManualRecCommand(id, enable))
                                                    {
                                                        resp.AddPacket(new OrionEventPacket(cameraId, evt, DateTime.Now));
                                                    }
                                                    else
                                                    {
                                                        resp = new OrionDatagram(OrionOpcode.CmdExecError);
                                                    }
                                                }
                                                else if (evt == OrionCameraEvent.OnPTZCommand)
                                                {
                                                    // A preset command replies with a ClientEvent
                                                    // datagram that has no packets.
                                                    var id = Settings.Instance.LtvGorizontIds[orionId];
                                                    LtvGorizontBridge.Instance.SetPresetCommand(id, orionPresetId);
                                                }
                                            }
                                            OrionBridge.Instance.Send(resp);
                                        }
                                    }
                                }
                                break;
                            }

                            case OrionOpcode.CameraStateQuery:
                            {
                                // One response datagram collects one packet per queried camera; a
                                // camera that is unmapped or has no state is reported as
                                // disconnected, and a missing channel affects only the trace text.
                                var response = new OrionDatagram(OrionOpcode.CameraStateResponse);
                                lock (Settings.Instance.LtvGorizontIds)
                                {
                                    lock (_orionCamerasStates)
                                    {
                                        for (int i = 0; i < datagram.Packets.Length; i++)
                                        {
                                            var orionCamId = datagram.Packets[i].CameraID;
                                            var orionId = Settings.Instance.OrionIds.IndexOf(orionCamId);
                                            if ((orionId == -1) || !_orionCamerasStates.ContainsKey(orionId))
                                            {
                                                Trace.Message(string.Format("CameraStateQuery. Камера с индексом {0} не найдена. Отправляем пакет OnCameraDisconnected.", orionCamId));
                                                response.AddPacket(new OrionEventPacket(orionCamId,
                                                                                        OrionCameraEvent.OnCameraDisconnected,
                                                                                        DateTime.Now));

                                            }
                                            else
                                            {
                                                var state = _orionCamerasStates[orionId];
                                                var id = Settings.Instance.LtvGorizontIds[orionId];
                                                if (!_channelsList.ContainsKey(id))
                                                {
                                                    Trace.Message(string.Format("CameraStateQuery. Данный канал {0} отсутствует.", id));
                                                }
                                                else
                                                {
                                                    Trace.Message(string.Format("CameraStateQuery. Состояние камеры {0} - {1}", _channelsList[id].Name, state.IsConnected?"Подключена":"Отключена"));
                                                }
                                                response.AddPacket(new OrionEventPacket(orionCamId,
                                                                                        state.IsConnected
                                                                                            ? OrionCameraEvent.OnCameraConnected
                                                                                            : OrionCameraEvent.OnCameraDisconnected,
                                                                                        DateTime.Now));
                                            }
                                        }
                                    }
                                }

                                OrionBridge.Instance.Send(response);
                                break;
                            }

                            // Clears the ready flag so queued outgoing events are dropped, waits
                            // two seconds, then blocks on reconnecting; no events are processed
                            // meanwhile, and sending resumes only after the next ClientInfoQuery.
                            case OrionOpcode.ServerIsClosing:
                            {
                                Kostyl.SetSyncThreadStatus(SyncThreadStatus.OrionIsDown);
                                OrionBridge.Instance.Disconnect();
                                _orionIsReadyToGetDatagrams = false;
                                ThreadUtils.SleepSmart(2000);
                                WaitConnectionWithOrion();
                                Kostyl.SetSyncThreadStatus(SyncThreadStatus.Active);
                                break;
                            }
                        }
                    }
                    else if (_orionIsReadyToGetDatagrams)
                    {
                        // Outgoing datagrams leave only from this thread and only after the
                        // handshake; before that they are taken off the queue and lost.
                        if (ievent is EventToOrion)
                        {
                            var datagram = ((EventToOrion) ievent).Datagram;
                            OrionBridge.Instance.Send(datagram);
                        }
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (ThreadAbortException)
            {
                Trace.Message("Принудительное выключение потока синхронизации");
            }
            catch (Exception ex)
            {
                Trace.Exception(ex, "Исключение при выполнении потока синхронизации, общий рестарт...");
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(Restart), SDKCommon.DefaultPluginDispatcherPriority, null);
            }
        }

        /// <summary>
        /// Handles a change of the Orion camera number for a channel; nothing happens when both
        /// numbers are -1 or when they are equal.
        /// </summary>
        public void OnConnectorIsChanged(Guid channelId, Guid oldChannelId, int oldCameraId, int newCameraId)
        {
            try
            {
                if (((oldCameraId == -1) && (newCameraId == -1)) || (oldCameraId == newCameraId))
                    return;

                var resp = new OrionDatagram(OrionOpcode.ClientEvent);
                lock (Settings.Instance.LtvGorizontIds)
                {
                    // For the old mapping, the channel stops feeding the shared queue, leaves the
                    // list if its receiver is no longer active, and loses its state entry; Orion
                    // is told the old camera disconnected.
                    if (oldCameraId != -1)
                    {
                        var oldChannel = _channelsList[oldChannelId];
                        oldChannel.DetachEventQueue(_syncThreadId);
                        if(!oldChannel.EventReceiver.Active) {
                            _channelsList.Remove(oldChannelId);
                        }
                        _orionCamerasStates.Remove(Settings.Instance.LtvGorizontIds.IndexOf(oldChannelId));
                        resp.AddPacket(new OrionEventPacket(oldCameraId, OrionCameraEvent.OnCameraDisconnected, DateTime.Now));
                    }

                    // For the new mapping, the existing channel is reused or a new one is created
                    // and stored, and then attached to the shared event queue.
                    if (newCameraId != -1)
                    {
                        lock (_orionCamerasStates)
                        {
                            RealTimeCameraChannel channel;
                            if (_channelsList.ContainsKey(channelId))
                            {
                                channel = _channelsList[channelId];
                            }
                            else
                            {
                                channel = LtvGorizontBridge.Instance.CreateRealTimeCameraChannel(channelId, true);
                                _channelsList.Add(channelId, channel);
                            }
                            channel.AttachEventQueue(_syncThreadId, _channelsEventQueue);
                        }
                    }
                }
                // The reply goes out through the sync thread, so it is dropped if Orion has not
                // completed the handshake; it may also hold no packets when only a new mapping was
                // added.
                _eventsQueue.Enqueue(new EventToOrion(resp));
            }
            catch (Exception ex)
            {
                Trace.Exception(ex);
            }
        }

        /// <summary>
        /// Drops from the shared list every channel whose paired Orion id is -1; the ids are
        /// collected first because a Dictionary cannot be changed while its keys are being
        /// enumerated.
        /// </summary>
        public void CheckAndRemoveRTChannels()
        {
            lock (_channelsList)
            {
                var toRemove = new List<Guid>();
                // Выпиливаем орионовские каналы, у которых нет маппинга
                foreach (var id in _channelsList.Keys)
                {
                    if (Settings.Instance.OrionIds[Settings.Instance.LtvGorizontIds.IndexOf(id)] == -1)
                        toRemove.Add(id);
                }
                foreach (var id in toRemove)
                {
                    _channelsList.Remove(id);
                }
            }
        }

        #endregion

        /// <summary>
        /// Expects the window being placed to be the last entry of ActiveMonitors already, and uses
        /// the entry before it as the previous window.
        /// </summary>
        public System.Windows.Point GetNextMontiorPosition(double width, double height)
        {
            var AM = Instance.ActiveMonitors;

            var position = new System.Windows.Point();
            position.X = position.Y = 0;

            // Stacking: the first window is centred on the primary screen, and each later one sits
            // 39 pixels right of and below the previous one.
            if (Settings.Instance.MonitorsLocationSetting == MonitorsLocationSetting.Stacking)
            {
                lock (AM)
                {
                    if (AM.Count == 1)
                    {
                        position.X = (System.Windows.SystemParameters.PrimaryScreenWidth - width) / 2;
                        position.Y = (System.Windows.SystemParameters.PrimaryScreenHeight - height) / 2;
                    }
                    else
                    {
                        var previousWindow = System.Linq.Enumerable.ElementAt(AM.Values, AM.Count - 2);

                        position.X = previousWindow.Left + 39;
                        position.Y = previousWindow.Top + 39;
                    }
                }
            }
            else
            {
                // Tiling: the first window goes to 0,0; later windows go to the right of the
                // previous one while at least half the new width still fits on screen.
                lock (AM)
                {
                    if (AM.Count == 1)
                    {
                        position.X = 0;
                        position.Y = 0;
                    }
                    else
                    {
                        var previousWindow = System.Linq.Enumerable.ElementAt(AM.Values, AM.Count - 2);

                        var nextwW = previousWindow.Left + previousWindow.ActualWidth;
                        if ((nextwW + width/2) < System.Windows.SystemParameters.PrimaryScreenWidth)
                        {
                            position.X = nextwW;
                            position.Y = previousWindow.Top;
                        }
                        else
                        {
                            // If the row is full, the next row starts at x = offset below the
                            // previous window when half the height fits; e.g. a previous window at
                            // Top 600 and 400 high on a 1080 screen puts nextwH at 1000, and 1000
                            // + 200 does not fit, so the window cascades.
                            var nextwH = previousWindow.Top + previousWindow.ActualHeight;
                            if ((nextwH + height/2) < System.Windows.SystemParameters.PrimaryScreenHeight)
                            {
                                position.X = _monitorPositionOffset;
                                position.Y = nextwH;
                            }
                            else
                            {
                                // Cascade: each window that fits neither rule moves the shared
                                // offset a further 39 pixels and is placed at that offset on both
                                // axes.
                                _monitorPositionOffset += 39;
                                position.X = _monitorPositionOffset;
                                position.Y = _monitorPositionOffset;
                            }
                        }
                    }
                }
            }

            return position;
        }

        /// <summary>
        /// Each call creates a new thread and keeps it in _syncThread, which Stop uses to end it;
        /// Restart calls Stop first.
        /// </summary>
        public void Start()
        {
            _syncThread = ThreadUtils.CreateThread(SyncThreadFunc, "SyncThread");
            _syncThread.Start();
        }

        /// <summary>
        /// The return for a missing thread still runs the finally block, so Detach always runs; the
        /// config-change handler is removed before the thread is interrupted so a restart cannot
        /// start from it meanwhile.
        /// </summary>
        public void Stop()
        {
            try
            {
                try
                {
                    Kostyl.SetSyncThreadStatus(SyncThreadStatus.Shutdowning);
                    if (_syncThread == null) return;
                    _commonConfigController.ConfigOnServerChangedCritical -= OnLtvGorizontConfigChanged;
                    ThreadUtils.SleepInterruptAndAbort(_syncThread);
                    _syncThread = null;
                }
                finally
                {
                    Detach();
                }
            }
            catch (Exception ex)
            {
                Trace.Exception(ex);
            }
        }

        public void Restart()
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                                                      {
                                                                                          Stop();
                                                                                          Start();
                                                                                      }),
                                                                        SDKCommon.DefaultPluginDispatcherPriority, null);
        }

        /// <summary>
        /// Clears the ready flag first so no queued datagram is sent during teardown, then detaches
        /// this object from every channel and empties the states, channels and event queue.
        /// </summary>
        private void Detach()
        {
            try
            {
                _orionIsReadyToGetDatagrams = false;
                foreach (var rtchannel in _channelsList.Values)
                {
                    rtchannel.DetachEventQueue(_syncThreadId);
                }

                _orionCamerasStates.Clear();
                _channelsList.Clear();
                _eventsQueue.Clear();

                Kostyl.ClearChannelsSubMenu();
                if (OrionBridge.Instance != null && OrionBridge.Instance.IsConnected)
                {
                    lock (Settings.Instance.LtvGorizontIds)
                    {
                        var datagram = new OrionDatagram(OrionOpcode.ClientEvent);
                        var packetsCount = 0;
                        // Every mapped camera is reported as disconnected, with at most four
                        // packets per datagram because the count is checked before each add; e.g.
                        // six mapped cameras are sent as a datagram of four, then one of two.
                        foreach (var id in Settings.Instance.OrionIds)
                        {
                            if (id != -1)
                            {
                                if (packetsCount > 3)
                                {
                                    OrionBridge.Instance.Send(datagram);
                                    datagram = new OrionDatagram(OrionOpcode.ClientEvent);
                                    packetsCount = 0;
                                }

                                datagram.AddPacket(new OrionEventPacket(id, OrionCameraEvent.OnCameraDisconnected, DateTime.UtcNow.ToLocalTime()));
                                packetsCount++;
                            }
                        }

                        if (datagram.Packets.Length != 0)
                        {
                            OrionBridge.Instance.Send(datagram);
                        }
                    }
                    OrionBridge.Instance.Disconnect();
                }

                // Windows are closed later on the dispatcher; the dictionary itself is not cleared
                // here.
                CallbackDelegate action =
                    () =>
                    {
                        try
                        {
                            lock (_activeMonitors)
                            {
                                foreach (var monitor in _activeMonitors.Values)
                                {
                                    monitor.Close();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.Exception(ex);
                        }
                    };
                System.Windows.Application.Current.Dispatcher.BeginInvoke(action, SDKCommon.DefaultPluginDispatcherPriority, null);
            }
            catch (Exception ex)
            {
                Trace.Exception(ex);
            }
        }

        /// <summary>
        /// Exposes the same live dictionary used as a lock elsewhere; CreateAndShowMonitor adds to
        /// it through Instance.
        /// </summary>
        public Dictionary<Guid, RealTimeCameraChannel> ChannelsList
        {
            get { return _channelsList; }
            set { _channelsList = value; }
        }

        #region IConfigurationProvider

        public bool Authenticate()
        {
            return true;
        }

        /// <summary>
        /// Serves the loader's current configuration, not the _cmnConf snapshot taken at startup.
        /// </summary>
        public CommonConfig Config
        {
            get { return Loader.ClientCmnConfig; }
        }

        /// <summary>
        /// An open monitor's own channel takes priority over the shared one; null is returned when
        /// the id has neither.
        /// </summary>
        private RealTimeCameraChannel GetClientRealTimeCameraChannel(Guid channelId)
        {
            RealTimeCameraChannel channel = null;

            if (_activeMonitors.ContainsKey(channelId))
            {
                return _activeMonitors[channelId].CurrentChannel;
            }
            lock (_channelsList)
            {
                if (_channelsList.ContainsKey(channelId))
                {
                    channel = _channelsList[channelId];
                }
            }
            return channel;
        }

        #endregion

        #region Временная реализация

        /// <summary>
        /// These provider members are not supported here and throw NotSupportedException on every
        /// call.
        /// </summary>
        public RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId)
        {
            throw new NotSupportedException();
        }

        public RealTimeCameraChannel GetClientRealTimeCameraChannel(Guid channelId, User user)
        {
            throw new NotSupportedException();
        }

        public RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num)
        {
            throw new NotSupportedException();
        }

        #endregion

        public IRealTimeSystemEventsChannel RealTimeSystemEventsChannel
        {
            get { return _clientRealTimeSystemEventsChannel; }
        }

        /// <summary>
        /// Checks only the shared list, so a channel held by a monitor window alone counts as
        /// absent.
        /// </summary>
        bool IRtChannelsProvider.IsRealTimeCameraChannelExist(Guid channelId)
        {
            lock (_channelsList)
            {
                return _channelsList.ContainsKey(channelId);
            }
        }

        RealTimeCameraChannel IRtChannelsProvider.GetRealTimeCameraChannel(Guid channelId)
        {
            return GetClientRealTimeCameraChannel(channelId);
        }

        IEnumerable<RealTimeCameraChannel> IRtChannelsProvider.GetAllRealTimeCameraChannels()
        {
            lock (_channelsList)
            {
                return _channelsList.Values;
            }
        }

        public bool IsDatabaseUnavailable
        {
            get { return false; }
        }

        /// <summary>
        /// System event subscription through this provider is not supported and throws
        /// NotSupportedException on every call.
        /// </summary>
        public void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler)
        {
            throw new NotSupportedException();
        }

        public void SubscribeSystemEvent(Guid subscriberId, NewChannelEventEventHandler handler)
        {
            throw new NotSupportedException();
        }

        public void UnsubscribeSystemEvent(Guid subscriberId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// System events go to the client system events channel; other events go to the channel
        /// found for their id, with the monitor's channel first, and are dropped when no channel
        /// exists.
        /// </summary>
        public void GenerateCoreEventOnServer(CoreEvent coreEvent)
        {
            if (coreEvent.IsSystemEvent)
            {
                _clientRealTimeSystemEventsChannel.GenerateSystemEventOnServer(coreEvent);
            }
            else
            {
                RealTimeCameraChannel channel = GetClientRealTimeCameraChannel(coreEvent.ChannelId);
                if (channel != null)
                {
                    channel.ExecCommand(new GenerateEventCommand(coreEvent), true);
                }
            }
        }
    }
}
