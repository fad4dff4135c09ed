/*
 * Applies new server settings under a host-wide lock, exposes the archive and live channels to
 * channel code, and builds a subsystem health snapshot from shared static counters. Lock and
 * UnLock form a flag owned by one thread and guarded by hostLock, and SetNewServerSettings takes
 * that flag before it takes stateLock. The RunWatchdog methods each wait roughly an hour plus a
 * random extra, run one check on a background thread for at most five minutes, then wait ten more
 * minutes and call RunDeferredCheck. Several of them are started from timer callbacks, from
 * HandleStateChange and from the ServerList setter, and the timers are restarted each time
 * ServerSubscriptions or ServerList is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;


public partial class ServerHost
  : IServerLifecycle,
    IChannelHost,
    AnalyserBase,
    IErrorReporter
{

  /// <summary>
  /// Applies the settings in a fixed order: it fixes the run-as-non-system flag, stamps a new
  /// version Guid, persists the settings, refreshes the view, then reports status. If Lock gives
  /// up, the method returns before the settings are stored or applied.
  /// </summary>
  public void SetNewServerSettings(ServerSettings settings)
  {
    // Lock polls up to 100 times with 100 ms sleeps, so this can block about ten seconds before it
    // gives up and logs.
    if (!Lock())
    {
      WriteLog(staticLogger, "Обнаружен дедлоок контроллера сервера");
      return;
    }
    try
    {
      // The status report below runs outside stateLock but still inside the host lock.
      lock (stateLock)
      {
        _serverSettings = settings;

        try
        {
          // The flag is rewritten only when it disagrees with the process identity. For example,
          // running under a non-system account makes the right-hand side true, so a stored false
          // becomes true. A null settings object skips this step, and an exception here is logged
          // so the persist steps still run.
          if (_serverSettings != null && GetServerRunNotAsSystem(_serverSettings) != !IsSystemIdentity(GetCurrentIdentity()))
          {
            SetServerRunNotAsSystem(_serverSettings, !IsSystemIdentity(GetCurrentIdentity()));
          }
        }
        catch (Exception ex)
        {
          LogException(ex, "");
        }

        WriteLog(staticLogger, "начало применения настроек сервера");
        // A fresh Guid on every apply marks the settings as a new version even when their content
        // has not changed.
        SetServerVersionId(_serverSettings, Guid.NewGuid());
        PersistServerSettings(eventLogger, _serverSettings);
        _updateServerSettingsView();
        WriteLog(staticLogger, "окончание применения настроек сервера");
      }

      WriteLog(staticLogger, "окончательная инициализация контроллера сервера");
      ReportSubSystemStatus(errorReporter, 12, "Successful start");
    }
    finally
    {
      // UnLock clears the flag only for the thread that took it, so this finally must run on the
      // same thread as the Lock call above.
      UnLock();
    }
  }

  #region IChannelHost
  VideoArchiver IChannelHost.GetVideoArchiver()
  {
    return archiveContext;
  }

  RealTimeCameraChannel IChannelHost.GetServerRealTimeCameraChannel(Guid channelId)
  {
    return rtChannelController.GetRealTimeCameraChannel(channelId);
  }

  /// <summary>
  /// Returns the last matching channel among the scanned entries, or null if none matches.
  /// </summary>
  RealTimeCameraChannel IChannelHost.GetServerRealTimeCameraChannel(Guid channelId, int num)
  {
    lock (channelLock)
    {
      RealTimeCameraChannel buff = null;
      var rtCH = rtChannelController.GetAllRealTimeCameraChannels().ToArray();
      // Only the first num minus disabled-count minus error-count entries of the snapshot are
      // scanned. For example, num 10 with 2 disabled and 1 erroring channel checks indices 0 to 6.
      // A limit of zero or less skips the loop.
      for (var z = 0; z < num - _myDisabledChannelsDefs.Count - lifecycleHost.ErrorChannelsCount; z++)
      {
        if (GetChannelId(rtCH[z]) == channelId)
        {
          buff = rtCH[z];
        }
      }
      return buff;
    }
  }
  #endregion

  public int[] K2Arr1 => channelIds;

  public int[] K2Arr2 => randomOffsetsB;


  public void GetServerIdentity(out string TDeviceUID, out string TDevicePassword)
  {
    TDeviceUID = "<device-uid>";
    TDevicePassword = "";
  }


  public string ServerName => licenseKey;

  public string ServerCreator => serverCreator;

  public IncorrectConfigProblem ConfigProblem => incorrectConfigProblem;

  /// <summary>
  /// Reading this property resets the static overload counters, so each read reports activity since
  /// the previous read. Two callers polling it would split the counts between them.
  /// </summary>
  public SubSystemStates CurrentSubSystemStates
  {
    get
    {
      var res = CreateSubSystemStates();
      var analisisInfo = "";
      try
      {
        // Analysis overload is flagged above 30 percent of enabled channels. For example, 20
        // channels with 4 disabled gives a limit of 4.8, so 5 overloads set the flag. With no
        // enabled channels, any positive count sets it.
        if (DataQueueBase<FrameRef>.AnalyserOverloadCounter > 0.3 * (_myChannelsDefs.Count - _myDisabledChannelsDefs.Count))
          SetAnalyseOverload(res, true);
        analisisInfo = ConcatStrings(analisisInfo, FormatTwoValues("Analyser overload counter: {0} of {1}",
          DataQueueBase<FrameRef>.AnalyserOverloadCounter, _myChannelsDefs.Count - _myDisabledChannelsDefs.Count));
      }
      catch (Exception ex)
      {
        LogException(ex, "CheckingMiscellaneousProblems exception:");
      }
      // This counter is cleared even when the check above threw, so counts never carry into the
      // next read.
      DataQueueBase<FrameRef>.ClearAnalyserOverloadCounter();

      // IssueDetected is consumed here. retryCount counts consecutive reads that saw an issue, so
      // archive overload is flagged from the fifth such read onward until a clean read resets the
      // count to zero.
      if (ChannelAnalyser2.IssueDetected)
      {
        ChannelAnalyser2.IssueDetected = false;
        retryCount++;
        if (retryCount >= 5)
          SetArchiveOverload(res, true);
      }
      else
        retryCount = 0;
      analisisInfo = ConcatStrings(analisisInfo, FormatOneValue("Issues counter: {0}", retryCount));

      // Client-server overload uses the same 30 percent rule against the active streamed request
      // processors of both payload types. For example, 3 overloads against 8 processors exceeds
      // 2.4 and sets the flag. With no active processors, any overload sets it.
      var csOv = DataQueueBase<object>.ClientServerOverloadCounter + DataQueueBase<FrameRef>.ClientServerOverloadCounter;
      var csAvailable = StreamedRequestProcessor<ServerRequest, object>.ActiveSRProcessors +
                        StreamedRequestProcessor<ServerRequest, FrameRef>.ActiveSRProcessors;
      if (csOv > 0.3 * csAvailable)
        SetClientServerOverload(res, true);
      analisisInfo = ConcatStrings(analisisInfo, FormatTwoValues("Client-server overload counter: {0} of {1}", csOv, csAvailable));
      DataQueueBase<object>.ClientServerOverloadCounter = 0;
      DataQueueBase<FrameRef>.ClientServerOverloadCounter = 0;
      // Only SRProcessorsCounter is reset here; ActiveSRProcessors, used in the limit above, is
      // left unchanged.
      StreamedRequestProcessor<ServerRequest, object>.SRProcessorsCounter = 0;
      StreamedRequestProcessor<ServerRequest, FrameRef>.SRProcessorsCounter = 0;

      // The summary line is logged only when a valid security context exists or the server was
      // auto-started.
      if (IsSecurityContextValid() || isAutoStart)
        WriteLog(staticSupportLogger, analisisInfo);

      return res;
    }
  }

  /// Список проблем контроллера сервера
  public ServerProblems ServerProblems => serverProblems;

  public DateTime LastUpdateTime => lastSyncTime;

  /// <summary>
  /// Builds one text block and writes it in a single log call. The block holds the config header
  /// and this server's port, URL, name and replication flags, then the servers bound to each
  /// channel, then each user's configure right. Any exception aborts the whole block and is logged
  /// instead, so a partial dump is never written.
  /// </summary>
  private void LogSingleServerConfig(CommonConfig config)
  {
    try
    {
      var thisSecServer = GetServerById(config, instanceId);
      var res = ConcatFourStrings("###### Конфигурация сервера ######",
        FormatThreeValues("### Конфигурация {0} {1} {2}", GetCommonConfigRevision(config), GetConfigId(config), GetConfigName(config)),
        FormatValues("### Сервер {0}: порт {1}, адрес {2}, имя {3}",
          new object[] { instanceId, GetServerPort(thisSecServer), GetServerUrl(thisSecServer), GetServerName(thisSecServer) }),
        FormatTwoValues("### Репликация {0}, быстрое резервирование {1}", IsReplicationServer2(thisSecServer), UsesFastReservation(thisSecServer)));
      res = ConcatStrings(res, "### ~~~~Сопоставления каналов:");
      foreach (var kvp in config.ChannelsBindings)
      {
        var thisSecC = FindChannelById(GetChannelsConfig(config), kvp.Key);
        // Disabled channels get no mapping lines at all.
        if (IsChannelDisabled(thisSecC)) continue;

        var sec = GetServerById(config, GetStreamServerId(kvp.Value));
        // A role whose server id does not resolve in the config adds no line for that role.
        if (sec != null)
          res = ConcatThreeStrings(res, FormatTwoValues("###    {0} {1}", kvp.Key, GetChannelName(thisSecC)),
            FormatTwoValues(": сервер видеопотока {0} {1}", GetStreamServerId(kvp.Value), GetServerName(sec)));
        var secReserved = GetServerById(config, GetReservedServerId(kvp.Value));
        if (secReserved != null)
          res = ConcatThreeStrings(res, FormatTwoValues("###    {0}: {1}", kvp.Key, GetChannelName(thisSecC)),
            FormatTwoValues(": резервный сервер {0} {1}", GetStreamServerId(kvp.Value), GetServerName(secReserved)));
        var secReplication = GetServerById(config, GetReplicationServerId(kvp.Value));
        if (secReplication != null)
          res = ConcatThreeStrings(res, FormatTwoValues("###    {0}: {1}", kvp.Key, GetChannelName(thisSecC)),
            FormatTwoValues(": сервер репликации {0} {1}", GetStreamServerId(kvp.Value), GetServerName(secReplication)));
      }
      res = ConcatStrings(res, "### ~~~~Пользователи");
      foreach (var user in GetConfigUsers(config))
      {
        var canConfigure = CanUserConfigure(GetUserGroup(user));
        res = ConcatStrings(res, FormatTwoValues("###    {0}: настройка {1}", GetUserName(user), canConfigure));
      }
      WriteLog(ownLogger, res);
    }
    catch (Exception ex)
    {
      LogException(ex, "LogSingleServerConfig");
    }
  }

  /// <summary>
  /// Acts as a non-reentrant flag owned by a thread id rather than a Monitor. hostLock is held only
  /// while the flag is tested and set, and the sleep happens outside it. The same thread calling
  /// Lock twice also waits and then fails, because ownership is not checked before waiting.
  /// </summary>
  public bool Lock()
  {
    for (var i = 0; i < 100; i++)
    {
      var usePart = false;
      lock (hostLock)
      {
        if (!isLocked)
        {
          currentState = GetManagedThreadId(GetCurrentThread());
          isLocked = true;
          usePart = true;
        }
      }
      if (usePart)
        return true;
      Thread.Sleep(100);
    }

    LogServerMessage(this, "Этот экземпляр сервера уже был запущен");
    return false;
  }

  /// <summary>
  /// Only the thread id stored in currentState can release the flag. A call from any other thread
  /// leaves the flag held and only logs.
  /// </summary>
  public void UnLock()
  {
    lock (hostLock)
    {
      if (GetManagedThreadId(GetCurrentThread()) == currentState)
      {
        isLocked = false;
        currentState = -1;
      }
      else
      {
        LogServerMessage(this, "Порт конфигурационного файла изменился");
      }
    }
  }

  /// <summary>
  /// The access mode is applied to the shared holder before the fetch, so the returned object
  /// reflects that mode for every caller of the holder.
  /// </summary>
  ServerStateSaveable IChannelHost.TryFetchServerStateSaveable(ServerStateAccess access)
  {
    ApplyServerStateAccess(serverStateHolder, access);
    return GetServerStateSaveable(serverStateHolder);
  }
  void IChannelHost.StoreServerState()
  {
    SaveServerState(serverStateHolder);
  }
  /// <summary>
  /// Waits 3600 plus a random extra ticks, drawn with bound 600. Each tick is 1000 ms, or 10 ms in
  /// FastMode, so the base wait is one hour or 36 seconds. It then runs RunCheckOne on a background
  /// thread with a 300000 ms (five minute) join limit. Finally it waits 600 more ticks and calls
  /// RunDeferredCheck. Each phase has its own catch, so a failed first phase still reaches the
  /// second.
  /// </summary>
  private void RunWatchdogOne()
  {
    try
    {
      var i = 0;
      var cp = NextRandom(CreateRandom(), 600);
      while (i < 3600 + cp)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      var t = CreateThread(new ThreadStart(RunCheckOne));
      SetThreadBackground(t, true);
      StartThread(t);
      JoinThreadWithTimeout(t, 300000);
    }
    catch (Exception ex)
    {
      LogException(ex, "Delayed check failed");
    }

    try
    {
      var i = 0;
      while (i < 600)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      if (LicenseSettings.LogDiagnostics)
        WriteDiagnostic(this, "Using diagnostic info control timer (events fire counter = 15)...");
      RunDeferredCheck(0);
    }
    catch (Exception ex)
    {
      LogException(ex, "Periodic check failed");
    }
  }

  /// <summary>
  /// Follows the same two-phase schedule as RunWatchdogOne, but the delayed check is RunCheckTwo;
  /// OnTimerElapsed starts it.
  /// </summary>
  private void RunWatchdogTwo()
  {
    try
    {
      var i = 0;
      var cp = NextRandom(CreateRandom(), 600);
      while (i < 3600 + cp)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      var t = CreateThread(new ThreadStart(RunCheckTwo));
      SetThreadBackground(t, true);
      StartThread(t);
      JoinThreadWithTimeout(t, 300000);
    }
    catch (Exception ex)
    {
      LogException(ex, "Delayed check error");
    }

    try
    {
      var i = 0;
      while (i < 600)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      if (LicenseSettings.LogDiagnostics)
        WriteDiagnostic(this, "Using diagnostic info control timer (events fire counter = 15)...");
      RunDeferredCheck(0);
    }
    catch (Exception ex)
    {
      LogException(ex, "Periodic check failed");
    }
  }

  /// <summary>
  /// Follows the same two-phase schedule, with RunCheckThree as the delayed check;
  /// HandleStateChange starts it for states outside its range.
  /// </summary>
  private void RunWatchdogThree()
  {
    try
    {
      var i = 0;
      var cp = NextRandom(CreateRandom(), 600);
      while (i < 3600 + cp)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      var t = CreateThread(new ThreadStart(RunCheckThree));
      SetThreadBackground(t, true);
      StartThread(t);
      JoinThreadWithTimeout(t, 300000);
    }
    catch (Exception ex)
    {
      LogException(ex, "Delayed check error");
    }

    try
    {
      var i = 0;
      while (i < 600)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      if (LicenseSettings.LogDiagnostics)
        WriteDiagnostic(this, "Using diagnostic info control timer (events fire counter = 15)...");
      RunDeferredCheck(0);
    }
    catch (Exception ex)
    {
      LogException(ex, "Periodic check failed");
    }
  }

  /// <summary>
  /// Follows the same two-phase schedule, with RunCheckFour; OnStaticTimerElapsed starts it on
  /// currentInstance.
  /// </summary>
  private void RunWatchdogFour()
  {
    try
    {
      var i = 0;
      var cp = NextRandom(CreateRandom(), 600);
      while (i < 3600 + cp)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      var t = CreateThread(new ThreadStart(RunCheckFour));
      SetThreadBackground(t, true);
      StartThread(t);
      JoinThreadWithTimeout(t, 300000);
    }
    catch (Exception ex)
    {
      LogException(ex, "Delayed check exception");
    }

    try
    {
      var i = 0;
      while (i < 600)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      if (LicenseSettings.LogDiagnostics)
        WriteDiagnostic(this, "Using diagnostic info control timer (events fire counter = 15)...");
      RunDeferredCheck(0);
    }
    catch (Exception ex)
    {
      LogException(ex, "Periodic check error");
    }
  }

  /// <summary>
  /// Follows the same two-phase schedule, with RunCheckFive; the ServerList setter starts it for
  /// positive values.
  /// </summary>
  private void RunWatchdogFive()
  {
    try
    {
      var i = 0;
      var cp = NextRandom(CreateRandom(), 600);
      while (i < 3600 + cp)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      var t = CreateThread(new ThreadStart(RunCheckFive));
      SetThreadBackground(t, true);
      StartThread(t);
      JoinThreadWithTimeout(t, 300000);
    }
    catch (Exception ex)
    {
      LogException(ex, "Delayed check exception");
    }

    try
    {
      var i = 0;
      while (i < 600)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      if (LicenseSettings.LogDiagnostics)
        WriteDiagnostic(this, "Using diagnostic info control timer (events fire counter = 15)...");
      RunDeferredCheck(0);
    }
    catch (Exception ex)
    {
      LogException(ex, "Periodic check exception");
    }
  }

  /// <summary>
  /// Follows the same two-phase schedule, with RunCheckSix as the delayed check.
  /// </summary>
  private void RunWatchdogSix()
  {
    try
    {
      var i = 0;
      var cp = NextRandom(CreateRandom(), 600);
      while (i < 3600 + cp)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      var t = CreateThread(new ThreadStart(RunCheckSix));
      SetThreadBackground(t, true);
      StartThread(t);
      JoinThreadWithTimeout(t, 300000);
    }
    catch (Exception ex)
    {
      LogException(ex, "Delayed check error");
    }

    try
    {
      var i = 0;
      while (i < 600)
      {
        i++;
        var sl = 1000;
        if (LicenseSettings.FastMode)
          sl = sl / 100;
        Thread.Sleep(sl);
      }
      if (LicenseSettings.LogDiagnostics)
        WriteDiagnostic(this, "Using diagnostic info control timer (events fire counter = 15)...");
      RunDeferredCheck(0);
    }
    catch (Exception ex)
    {
      LogException(ex, "Periodic check fault");
    }
  }

  /// <summary>
  /// Shuts down the instance timer that ServerSubscriptions started, if there is one; the field
  /// keeps its value afterward.
  /// </summary>
  private void StopTimer()
  {
    if (syncLock != null)
      ShutdownSource(syncLock);
  }

  /// <summary>
  /// Each tick starts a new background thread for RunWatchdogTwo without waiting for it, so a run
  /// can last more than an hour while later ticks start more.
  /// </summary>
  private void OnTimerElapsed(object sender, EventArgs e)
  {
    if (LicenseSettings.LogDiagnostics)
      WriteDiagnostic(this, "Using diagnostic info control timer (events fire counter = 15)...");
    var t = CreateThread(new ThreadStart(RunWatchdogTwo));
    SetThreadBackground(t, true);
    StartThread(t);
  }

  /// <summary>
  /// Besides copying the disk monitor items, the getter replaces the instance timer. It stops any
  /// existing one and starts a new one with a span of 62 s 324 ms, whose ticks call OnTimerElapsed.
  /// So every read restarts that timer.
  /// </summary>
  public object ServerSubscriptions
  {
    get
    {
      var buff = new List<object>();
      buff.AddRange((IEnumerable<object>)diskMonitor.GetItems());
      StopTimer();
      if (LicenseSettings.LogDiagnostics)
        WriteDiagnostic(this, "Using diagnostic info control timer (events fire counter = 15)...");
      var holder = GetStreamChannelsHolder(streamContext);
      syncLock = holder.StartTimer(new TimeSpan(0, 0, 0, 62, 324),
        SDKCommon.DefaultPluginDispatcherPriority, new EventHandler(OnTimerElapsed),
        frameSource);
      return buff;
    }
  }

  /// <summary>
  /// value must be a boxed int, or the cast throws. States above zero or below -481 start
  /// RunWatchdogThree: for example, 1 or -500 start it, while 0 or -481 do not. In every case the
  /// instance timer is stopped afterward.
  /// </summary>
  public void HandleStateChange(object value)
  {
    var state = (int)value;
    if (state > 0 || state < -481)
    {
      if (LicenseSettings.LogDiagnostics)
        ErrorReporter.WriteDiagnostic(this, "Using diagnostic info control timer (events fire counter = 15)..." + state.ToString());
      var t = new Thread(new ThreadStart(RunWatchdogThree));
      t.IsBackground = true;
      t.Start();
    }
    if (LicenseSettings.LogDiagnostics)
      ErrorReporter.WriteDiagnostic(this, "Using diagnostic info control timer (events fire counter = 15)...");
    StopTimer();
  }

  public byte[] ServerPayload
  {
    get { return keyBytes; }
    set { keyBytes = value; }
  }

  public object ServerHandle
  {
    get { return serverHandle; }
  }

  /// <summary>
  /// Shuts down the secondaryLock source. The ServerList timer is released by
  /// ReleaseStaticSubscription below, not by this method.
  /// </summary>
  private static void ReleaseStaticTimer()
  {
    if (secondaryLock != null)
      ShutdownSource(secondaryLock);
  }

  /// <summary>
  /// Shuts down staticTimer, which is the handle created in the ServerList getter.
  /// </summary>
  private static void ReleaseStaticSubscription()
  {
    if (staticTimer != null)
      ShutdownSource(staticTimer);
  }

  /// <summary>
  /// This static handler depends on currentInstance being set, and runs RunWatchdogFour on that
  /// instance.
  /// </summary>
  private static void OnStaticTimerElapsed(object sender, EventArgs e)
  {
    if (LicenseSettings.LogDiagnostics)
      WriteLog(GetMcLogger(), "Device watcher: prohibited time to step");
    var t = CreateThread(new ThreadStart(currentInstance.RunWatchdogFour));
    SetThreadBackground(t, true);
    StartThread(t);
  }

  /// <summary>
  /// The getter copies the configured servers of currentInstance, then replaces the static timer
  /// with a new one spanning 5 min 6.764 s, whose ticks call OnStaticTimerElapsed. Every read
  /// restarts that timer.
  /// </summary>
  public static object ServerList
  {
    get
    {
      var aov = new List<object>();
      foreach (var dv in GetConfigServers(GetCommonConfig(currentInstance._commonConfigController)))
        aov.Add(dv);
      ReleaseStaticSubscription();
      if (LicenseSettings.LogDiagnostics)
        WriteLog(GetMcLogger(), "Device watcher: prohibited time to step");
      staticTimer =
        GetStreamChannelsHolder(CreateSecurityContext()).StartTimer(new TimeSpan(0, 0, 5, 6, 764), SDKCommon.DefaultPluginDispatcherPriority,
          new EventHandler(OnStaticTimerElapsed), currentInstance.frameSource);
      return aov;
    }
    // The setter expects a boxed int. A positive value starts RunWatchdogFive, and in every case
    // the static timer is shut down afterward.
    set
    {
      if ((int)value > 0)
      {
        if (LicenseSettings.LogDiagnostics)
          WriteLog(GetMcLogger(), "Device switch found");
        var t = CreateThread(new ThreadStart(currentInstance.RunWatchdogFive));
        SetThreadBackground(t, true);
        StartThread(t);
      }
      if (LicenseSettings.LogDiagnostics)
        WriteLog(GetMcLogger(), "Device switch lost");
      ReleaseStaticSubscription();
    }
  }

  /// <summary>
  /// Copies the current server list into an array and returns the id at index, so an index outside
  /// zero to count minus one throws.
  /// </summary>
  private static Guid ServerIdAt(int index)
  {
    return GetServerId(new List<SecServer>(GetConfigServers(GetCommonConfig(currentInstance._commonConfigController))).ToArray()[index]);
  }

  private CommonConfig GetCommonConfig2()
  {
    return GetCommonConfig(_commonConfigController);
  }

  /// <summary>
  /// An exception from DestroyServerObjects is logged and swallowed, so the caller's shutdown
  /// continues.
  /// </summary>
  private void ShutdownSubsystems()
  {
    try
    {
      DestroyServerObjects();
    }
    catch (Exception ex)
    {
      LogException(ex, "");
    }
  }

  /// <summary>
  /// Returns the same GetCommonConfig result as GetCommonConfig2; no separate copy is made in this
  /// method.
  /// </summary>
  private CommonConfig GetCommonConfigCopy()
  {
    return GetCommonConfig(_commonConfigController);
  }
}
