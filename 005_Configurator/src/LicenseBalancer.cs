/*
 * Redistributes camera channels among servers so that each server stays within its licensed camera
 * count and its licensed count for each feature or analyst module. Balance first moves surplus
 * channels to other servers that have room. It then fills per-server usage counters. Last, it runs
 * each rule in turn, first swapping channels with other servers and then moving them. The
 * LicenseRule objects hold references to the balancer's counter dictionaries, so exchanges and
 * moves keep them current. FillCounters must run before any rule method, because the rules index
 * those dictionaries by server.
 */
using Gardalor.Config;
using Gardalor.GUI;
using ServersConfigEditorStrings = Localization.Strings.Configurator.ServersConfigEditor;
using System;
using System.Collections.Generic;


namespace Configurator
{
  /// <summary>
  /// Works on the caller's distribution in place; the lists in _distrib are edited directly, so the
  /// caller sees the balanced result.
  /// </summary>
  class LicenseBalancer
  {
    #region Идентификаторы модулей аналитики
    /// <summary>
    /// Analyst module ids passed to SecChannel.IsAttachedAnalyst. FD2TurboId appears only in
    /// FillCounters, where it adds to the face-recognition count; no rule tests it.
    /// </summary>
    const string FD2Id = "a202c213-5e53-4ba0-93a3-a761274bcba8";
    const string FD2TurboId = "90CCBB3C-1394-4C55-AF89-C160679F05D0";
    const string LPId = "b102c212-4e53-3ba0-83a3-e761274bcba9";
    const string TrackerId = "86C4DA90-11F3-4EF6-9420-8EAEB1D565A0";
    const string PeopleCounterId = "3FD6A594-8795-44F9-B1E1-8D53112E518C";
    const string CrowdCountingId = "65051ABD-6493-4078-A187-628A1E04FCEF";
    const string HeatMapCounterId = "EDF48EE0-78B0-45C0-93A0-98E739996124";
    const string QueueCounterId = "AFB97843-1E21-432D-92D7-B7A8E271B321";
    const string AbandonedObjectId = "EDF48EE0-55B0-75C0-93A0-98E739AA6124";
    const string FishEyeCorrectorId = "A20F7DEA-F95E-4259-854D-85A2CC3D63D2";
    const string AutoMarshalId = "5E779E1C-6AC9-4561-A004-1F4B11760B31";
    const string ActivityMonitoringId = "C1E048A3-362B-4902-B588-51EA50A4B497";
    const string SmokeFireDetectorId = "F41B3543-2738-4D8B-9FCE-E2399A7E9220";
    #endregion

    #region Условия для проверки функций
    /// <summary>
    /// The first delegate checks whether a channel uses the feature; the second reads the licensed
    /// limit for that feature from a server's LicParams.
    /// </summary>
    delegate bool FunctionEnabledDelegate(SecChannel channel);
    delegate int FunctionEnabledCountDelegate(LicParams param);
    #endregion

    #region Правила сервиса для проверки и перемещения каналов и модулей
    /// <summary>
    /// Ties one feature's channel test and license limit to a per-server usage counter, and answers
    /// whether a swap or move would break or relieve that limit.
    /// </summary>
    class LicenseRule
    {
      public readonly FunctionEnabledDelegate IsFunctionOnChannelEnabled;
      public readonly FunctionEnabledCountDelegate GetAllowedFeatureCount;
      /// <summary>
      /// A reference to one of the balancer's counter dictionaries, shared rather than copied. Both
      /// sound rules point at _srvSndModules, so updates from either rule land in the same counter.
      /// </summary>
      public readonly Dictionary<SecServer, int> UsedLicenseCount;
      public readonly string ErrorMessage;

      public LicenseRule(FunctionEnabledDelegate isFunctionOnChannelEnabled, FunctionEnabledCountDelegate getAllowedFeatureCount, Dictionary<SecServer, int> licenseCount, string errorMessage)
      {
        this.IsFunctionOnChannelEnabled = isFunctionOnChannelEnabled;
        this.GetAllowedFeatureCount = getAllowedFeatureCount;
        this.UsedLicenseCount = licenseCount;
        this.ErrorMessage = errorMessage;
      }

      /// <summary>
      /// Forbids a swap when srcChannel brings the feature to dstSrv, dstChannel takes none away,
      /// and dstSrv has no spare license. For example, with used 3 and allowed 3, the test 3 &lt; 3
      /// is false, so the swap is forbidden. With used 2, it is allowed.
      /// </summary>
      public bool IsChangeForbidden(SecChannel srcChannel, SecChannel dstChannel, SecServer dstSrv)
      {
        return 
          IsFunctionOnChannelEnabled(srcChannel)
          &&
          !IsFunctionOnChannelEnabled(dstChannel)
          &&
          !(UsedLicenseCount[dstSrv] < GetAllowedFeatureCount(dstSrv.LicParams));
      }
      /// <summary>
      /// True only when srcSrv is over its limit and the swap would take the feature off it, so the
      /// exchange helps this rule.
      /// </summary>
      public bool ShouldChange(SecChannel srcChannel, SecChannel dstChannel, SecServer srcSrv)
      {
        return
          UsedLicenseCount[srcSrv] > GetAllowedFeatureCount(srcSrv.LicParams)
          &&
          IsFunctionOnChannelEnabled(srcChannel)
          &&
          !IsFunctionOnChannelEnabled(dstChannel);
      }
      /// <summary>
      /// Updates both servers as if the channels had traded places. For example, if srcCh uses the
      /// feature and dstCh does not, a source count of 5 becomes 5-1+0=4 and a destination count of
      /// 2 becomes 2-0+1=3. When both or neither channel uses it, the counts do not change.
      /// </summary>
      internal void ChangeCounters(SecChannel srcCh, SecChannel dstCh, SecServer srcSrv, SecServer dstSrv)
      {
        UsedLicenseCount[srcSrv] = UsedLicenseCount[srcSrv] - (IsFunctionOnChannelEnabled(srcCh) ? 1 : 0) + (IsFunctionOnChannelEnabled(dstCh) ? 1 : 0);
        UsedLicenseCount[dstSrv] = UsedLicenseCount[dstSrv] - (IsFunctionOnChannelEnabled(dstCh) ? 1 : 0) + (IsFunctionOnChannelEnabled(srcCh) ? 1 : 0);
      }
      /// <summary>
      /// Like IsChangeForbidden, but nothing comes back from dstSrv, so any feature srcCh uses
      /// needs a free license on dstSrv.
      /// </summary>
      internal bool IsMoveForbidden(SecChannel srcCh, SecServer dstSrv)
      {
        return
          IsFunctionOnChannelEnabled(srcCh)
          &&
          !(UsedLicenseCount[dstSrv] < GetAllowedFeatureCount(dstSrv.LicParams));
      }
      /// <summary>
      /// True when srcCh uses the feature and srcSrv is over its limit, so moving the channel off
      /// would help.
      /// </summary>
      internal bool ShouldMove(SecChannel srcCh, SecServer srcSrv)
      {
        return IsFunctionOnChannelEnabled(srcCh) && UsedLicenseCount[srcSrv] > GetAllowedFeatureCount(srcSrv.LicParams);
      }
      /// <summary>
      /// Moves one unit of usage from srcSrv to dstSrv, but only if chSrc uses the feature;
      /// otherwise both counts stay the same.
      /// </summary>
      internal void MoveCounters(SecChannel chSrc, SecServer srcSrv, SecServer dstSrv)
      {
        UsedLicenseCount[srcSrv] = UsedLicenseCount[srcSrv] - (IsFunctionOnChannelEnabled(chSrc) ? 1 : 0);
        UsedLicenseCount[dstSrv] = UsedLicenseCount[dstSrv] + (IsFunctionOnChannelEnabled(chSrc) ? 1 : 0);
      }
    }
    #endregion

    #region Счетчики использования лицензий
    /// <summary>
    /// Per-server count of channels using each feature. They start empty and are filled by
    /// FillCounters during Balance.
    /// </summary>
    readonly Dictionary<SecServer, int> _srvSndModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvPtzModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvFdModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvIsModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvFaceModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvPlateModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvPeopleCntModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvTrackerModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvCrowdCountingModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvHeatMapModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvQueueCounterModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvAbandondentObjectModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvFishEyeModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvAutomarshalModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvActivityMonitoringModules = new Dictionary<SecServer, int>();
    readonly Dictionary<SecServer, int> _srvSmokeFireDetectorModules = new Dictionary<SecServer, int>();
    #endregion

    /// <summary>
    /// Server-to-channel-list map supplied by the caller. The keys are never added or removed here;
    /// only the lists change.
    /// </summary>
    readonly Dictionary<SecServer, List<SecChannel>> _distrib;
    readonly CommonConfig _commonConfig;
    readonly ServersConfigEditor _serversConfigEditor;
    readonly List<LicenseRule> _rules;

    public LicenseBalancer(Dictionary<SecServer, List<SecChannel>> distrib, CommonConfig commonConfig, ServersConfigEditor serversConfigEditor)
    {
      _distrib = distrib;
      _commonConfig = commonConfig;
      _serversConfigEditor = serversConfigEditor;
      // Rules are balanced in this order, and every swap or move is checked against all of them,
      // so fixing one feature cannot push another over its limit on the receiving server.
      _rules = new List<LicenseRule>
      {
        new LicenseRule(ch => ch.IsSoundOn, lic => lic.MaxSoundChannels, _srvSndModules, ServersConfigEditorStrings.AutoSoundsModulesDistributionError),
        new LicenseRule(ch => ch.IsTransmitSoundOn, lic => lic.MaxSoundChannels, _srvSndModules, ServersConfigEditorStrings.AutoSoundsModulesDistributionError),
        new LicenseRule(ch => ch.IsPTZ, lic => lic.MaxPTZChannels, _srvPtzModules, ServersConfigEditorStrings.AutoPtzModulesDistributionError),
        new LicenseRule(ch => ch.IsFaceDetectorEnabled, lic => lic.MaxFaceDetectorChannels, _srvFdModules, ServersConfigEditorStrings.AutoFaceDetectorsDistributionError),
        new LicenseRule(ch => ch.IsInteractiveSearchEnabled, lic => lic.MaxInteractiveSearchChannels, _srvIsModules, ServersConfigEditorStrings.AutoInterSearchModulesDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(FD2Id), lic => lic.MaxFaceRecognChannels, _srvFaceModules, ServersConfigEditorStrings.AutoFaceRecognitionsDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(LPId), lic => lic.MaxPlateRecognChannels, _srvPlateModules, ServersConfigEditorStrings.AutoPlateRecognitionsDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(TrackerId), lic => lic.MaxTrackingChannels, _srvTrackerModules, ServersConfigEditorStrings.AutoTrackingDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(PeopleCounterId), lic => lic.MaxPeopleCntChannels, _srvPeopleCntModules, ServersConfigEditorStrings.AutoPeopleCntDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(CrowdCountingId), lic => lic.MaxCrowdCountingChannels, _srvCrowdCountingModules, ServersConfigEditorStrings.AutoCrowdCountingDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(HeatMapCounterId), lic => lic.MaxHeatMapChannels, _srvHeatMapModules, ServersConfigEditorStrings.AutoHeatMapDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(QueueCounterId), lic => lic.MaxQueueCounterChannels, _srvQueueCounterModules, ServersConfigEditorStrings.AutoQueueCountingDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(AbandonedObjectId), lic => lic.MaxAbandonedObjectChannels, _srvAbandondentObjectModules, ServersConfigEditorStrings.AutoAbandObjectDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(FishEyeCorrectorId), lic => lic.MaxFishEyeChannels, _srvFishEyeModules, ServersConfigEditorStrings.AutoCrowdCountingDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(AutoMarshalId), lic => lic.MaxAutoMarshalChannels, _srvAutomarshalModules, ServersConfigEditorStrings.AutoPlaterecognitionsAutomarshalDistributorError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(ActivityMonitoringId), lic => lic.MaxPersonalControlChannels, _srvActivityMonitoringModules, ServersConfigEditorStrings.AutoPersonalControlDistributionError),
        new LicenseRule(ch => ch.IsAttachedAnalyst(SmokeFireDetectorId), lic => lic.MaxFireAndSmokeChannels, _srvSmokeFireDetectorModules, ServersConfigEditorStrings.AutoFireAndSmokeDistributionError)
      };
    }
    
    /// <summary>
    /// Runs in three phases: it caps camera counts, counts feature usage, then balances each
    /// feature. Because FillCounters uses Dictionary.Add, a second Balance on the same instance
    /// would throw on the keys added the first time.
    /// </summary>
    public void Balance()
    {
      foreach (var srv in _distrib.Keys)
      {
        var nextSrv = srv;
        // Takes channels off the end of the list while the server holds more than MaxCameras.
        // nextSrv advances on every pass, so each try looks at a different server.
        while (_distrib[srv].Count > srv.LicParams.MaxCameras)
        {
          var ch = _distrib[srv][_distrib[srv].Count - 1];
          nextSrv = _commonConfig.ServerNextFrom(nextSrv);
          // Skips the source server itself and any server that is already full. Nothing is moved
          // on those passes, and the loop simply advances nextSrv.
          if (nextSrv != srv && _distrib[nextSrv].Count < nextSrv.LicParams.MaxCameras)
          {
            _distrib[srv].Remove(ch);
            _distrib[nextSrv].Add(ch);
          }
        }
      }
      // Counters are filled only after the camera-count moves, so they match the final channel
      // lists.
      FillCounters();
      foreach (var rule in _rules)
      {
        DoBalanceFoRule(rule);
      }
    }

    #region Подсчет количества используемых лицензий
    private void FillCounters()
    {
      foreach (var srv in _distrib.Keys)
      {
        // Each server gets a zero entry for every feature, even with no channels, so rule methods
        // can read any server without a missing-key error.
        _srvSndModules.Add(srv, 0);
        _srvPtzModules.Add(srv, 0);
        _srvFdModules.Add(srv, 0);
        _srvIsModules.Add(srv, 0);
        _srvFaceModules.Add(srv, 0);
        _srvPlateModules.Add(srv, 0);
        _srvPeopleCntModules.Add(srv, 0);
        _srvTrackerModules.Add(srv, 0);
        _srvCrowdCountingModules.Add(srv, 0);
        _srvHeatMapModules.Add(srv, 0);
        _srvQueueCounterModules.Add(srv, 0);
        _srvAbandondentObjectModules.Add(srv, 0);
        _srvFishEyeModules.Add(srv, 0);
        _srvAutomarshalModules.Add(srv, 0);
        _srvActivityMonitoringModules.Add(srv, 0);
        _srvSmokeFireDetectorModules.Add(srv, 0);

        foreach (var ch in _distrib[srv])
        {
          // A channel with sound on, transmit sound on, or both adds one to the shared sound
          // counter.
          if (ch.IsSoundOn || ch.IsTransmitSoundOn)
            _srvSndModules[srv]++;
          if (ch.IsPTZ)
            _srvPtzModules[srv]++;
          if (ch.IsFaceDetectorEnabled)
            _srvFdModules[srv]++;
          if (ch.IsInteractiveSearchEnabled)
            _srvIsModules[srv]++;
          if(ch.IsAttachedAnalyst(FD2Id))
            _srvFaceModules[srv]++;
          // A channel with FD2Turbo adds a second face-recognition count on top of any FD2 count.
          if (ch.IsAttachedAnalyst(FD2TurboId))
            _srvFaceModules[srv]++;
          if (ch.IsAttachedAnalyst(LPId))
            _srvPlateModules[srv]++;
          if (ch.IsAttachedAnalyst(TrackerId))
            _srvTrackerModules[srv]++;
          if (ch.IsAttachedAnalyst(PeopleCounterId))
            _srvPeopleCntModules[srv]++;
          if (ch.IsAttachedAnalyst(CrowdCountingId))
            _srvCrowdCountingModules[srv]++;
          if (ch.IsAttachedAnalyst(HeatMapCounterId))
            _srvHeatMapModules[srv]++;
          if (ch.IsAttachedAnalyst(QueueCounterId))
            _srvQueueCounterModules[srv]++;
          if (ch.IsAttachedAnalyst(AbandonedObjectId))
            _srvAbandondentObjectModules[srv]++;
          if (ch.IsAttachedAnalyst(FishEyeCorrectorId))
            _srvFishEyeModules[srv]++;
          if (ch.IsAttachedAnalyst(AutoMarshalId))
            _srvAutomarshalModules[srv]++;
          if (ch.IsAttachedAnalyst(ActivityMonitoringId))
            _srvActivityMonitoringModules[srv]++;
          if (ch.IsAttachedAnalyst(SmokeFireDetectorId))
            _srvSmokeFireDetectorModules[srv]++;
        }
      }
    }
    #endregion
    #region Балансировка
    /// <summary>
    /// For each server over this rule's limit, it first tries swaps, which keep channel counts
    /// level, and then one-way moves. If neither clears the excess, it shows the rule's message and
    /// stops without checking the remaining servers.
    /// </summary>
    void DoBalanceFoRule(LicenseRule rule)
    {
      foreach (var srv in _distrib.Keys)
      {
        int allowedFeatureCount = rule.GetAllowedFeatureCount(srv.LicParams);
        // The excess to remove. For example, used 5 with allowed 3 gives 2, so two successful
        // swaps or moves are needed.
        int featureCountDelta = rule.UsedLicenseCount[srv] - allowedFeatureCount;
        if (featureCountDelta > 0)
        {
          // список каналов, использующих эту функцию
          var ftrChannels = new List<SecChannel>();
          // список каналов, уже обменянных на каналы других серверов
          var hardChangeChannels = new List<SecChannel>();
          // формируем список каналов, с использующих эту функцию
          foreach (var ch in _distrib[srv])
          {
            // The list is built before any swap, because TryExchangeChannel edits _distrib[srv]
            // and so it cannot be enumerated directly.
            if (rule.IsFunctionOnChannelEnabled(ch))
              ftrChannels.Add(ch);
          }
          // пробегаем по каналам, использующим эту функцию, пробуем найти замены из других серверов
          foreach (var ch in ftrChannels)
          {
            // A successful swap has already updated the counters of every rule through
            // ChangeCounters.
            if (TryExchangeChannel(ch, srv))
            {
              featureCountDelta--;
              if (featureCountDelta == 0)
                break;
              // Swapped channels now sit on another server, so they are recorded to keep the move
              // phase from acting on them.
              hardChangeChannels.Add(ch);
            }
          }
          if (featureCountDelta > 0)
          {
            // убираем обменянные каналы из списка ftrChannels
            foreach (SecChannel ch in hardChangeChannels)
            {
              // When the excess reaches zero, the loop breaks before adding the last channel here,
              // but the move phase is then skipped anyway.
              ftrChannels.Remove(ch);
            }
            // перемещаем сервис в другие аналитики, но без использования этой функции
            foreach (var ch in ftrChannels)
            {
              // A channel that no swap partner or receiving server could take is simply passed
              // over. The loop then tries the next channel using the feature.
              if (TryMoveChannel(ch, srv))
              {
                featureCountDelta--;
                if (featureCountDelta == 0)
                  break;
              }
            }
          }
          // Не получилось, что-то надо делать с лицензиями!!!
          if (featureCountDelta > 0)
          {
            // The message is shown with the servers editor as the owner. The return leaves later
            // servers for this rule unbalanced; Balance then goes on to the next rule.
            GUIcommon.ShowInfo(_serversConfigEditor, rule.ErrorMessage);
            return;
          }
        }

      }
    }
    /// <summary>
    /// Попытка замены каналов (не использующего функцию ch1 с другими серверов таким образом,
    /// что бы кол-во необходимых лицензий на текущем сервере (srv) не превышало уже разрешенного кол-ва)
    /// </summary>
    /// <param name="ch1"></param>
    /// <param name="srv"></param>
    /// <returns></returns>
    bool TryExchangeChannel(SecChannel ch1, SecServer srv)
    {
      // пробегаем по серверам
      var srv2 = _commonConfig.ServerNextFrom(srv);
      // Walks the other servers through ServerNextFrom until it comes back to srv, looking for a
      // partner channel ch2.
      while (srv2 != srv)
      {
        // пробегаем по каналам сервера
        foreach (var ch2 in _distrib[srv2])
        {
          bool changeIsPosible = true;
          bool changeShouldBeMade = false;
          foreach (var rule in _rules)
          {
            // Both directions are checked against counts taken before the swap: ch1 must fit the
            // licenses on srv2, and ch2 must fit those on srv.
            if (rule.IsChangeForbidden(ch1, ch2, srv2) || rule.IsChangeForbidden(ch2, ch1, srv))
            {
              changeIsPosible = false;
              break;
            }
            // Any rule over its limit on srv can make the swap worthwhile, not only the rule
            // currently being balanced.
            if (rule.ShouldChange(ch1, ch2, srv))
              changeShouldBeMade = true;
          }

          // Needs no rule forbidding the swap and at least one rule helped by it; a swap that
          // frees nothing is not made.
          if (changeIsPosible && changeShouldBeMade)
          {
            // The method returns right after editing _distrib[srv2], the list being enumerated, so
            // the foreach never continues over a changed collection.
            _distrib[srv].Remove(ch1);
            _distrib[srv].Add(ch2);
            _distrib[srv2].Remove(ch2);
            _distrib[srv2].Add(ch1);

            // Counters of every rule are updated, so later checks for other features see the new
            // placement.
            foreach (var rule in _rules)
            {
              rule.ChangeCounters(ch1, ch2, srv, srv2);
            }
            return true;
          }
        }
        srv2 = _commonConfig.ServerNextFrom(srv2);
      }
      return false;
    }
    /// <summary>
    /// Попытка перемещения канала ch1 с сервера srv на другой сервер таким образом,
    /// что бы кол-во необходимых лицензий на текущем сервере (srv) не превышало уже разрешенного кол-ва)
    /// </summary>
    bool TryMoveChannel(SecChannel ch1, SecServer srv)
    {
      // пробегаем по серверам
      var srv2 = _commonConfig.ServerNextFrom(srv);
      // Tries the other servers in the same order as TryExchangeChannel, taking the first one that
      // is allowed.
      while (srv2 != srv)
      {
        bool changeIsPosible = true;
        bool changeShouldBeMade = false;
        foreach (var rule in _rules)
        {
          // A receiving server must have a free license for every feature ch1 uses, checked rule
          // by rule before anything moves.
          if (rule.IsMoveForbidden(ch1, srv2))
          {
            changeIsPosible = false;
            break;
          }
          // Uses the source server's counts; any over-limit feature that ch1 uses makes the move
          // worthwhile.
          if (rule.ShouldMove(ch1, srv))
            changeShouldBeMade = true;
        }

        if (changeIsPosible && changeShouldBeMade)
        {
          // The destination is not checked against MaxCameras, so a move can add a channel beyond
          // that server's camera count.
          _distrib[srv].Remove(ch1);
          _distrib[srv2].Add(ch1);

          foreach (var rule in _rules)
          {
            rule.MoveCounters(ch1, srv, srv2);
          }
          return true;
        }
        srv2 = _commonConfig.ServerNextFrom(srv2);
      }
      return false;
    }
    #endregion
  }
}
