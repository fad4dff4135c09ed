/*
 * Builds a signed license file and its per-slot key records, tears the server down in Release, and
 * on ReInitSettings rebuilds the channel sets by comparing the current common configuration with
 * the previous one. WriteLicenseFile copies slot heads and header blocks from the input license,
 * checks them byte for byte against the bytes derived from the expiry value, then produces a
 * 252-byte key record per slot that goes both into keyBytes and to ConfigStorageWriter with the
 * hasp handle. Release and ReInitSettings share the same static-subscription, timer and source
 * shutdown steps, and both finish with the same protection-handle block. ReInitSettings runs
 * ReInitOneChannelType once per channel kind (Default, Reserved, Replication). That method uses
 * the two RtReservedBack helpers to locate and drop the diskMonitor entry for each changed or
 * removed channel.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Protection;
using Gardalor.RealTimeFrameProviding;
using GardalorServer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public partial class ServerHost : IServerLifecycle, IChannelHost, AnalyserBase, IErrorReporter
{
    /// <summary>
    /// Converts the license read from disk into the TalonSigned layout: an 8-byte expiry, a 16-byte
    /// header, one 312-byte slot per license slot, a 256-byte block and a 16-byte type GUID. Throws
    /// if the copied bytes disagree with those derived from dateOfExpiry.
    /// </summary>
    private void WriteLicenseFile(UInt64 dateOfExpiry)
    {
        var inFile = ReadLicenseFile();
        // The input type sets the slot stride: a Talon input stores 60 bytes per slot, any other
        // input 312, and offsets below switch on this.
        var fileType = GetLicFileType(inFile);
        // These bytes are both the reference for the check below and the source of the per-slot
        // bit counts.
        var talonSigned = ConvertUlongToBytes(dateOfExpiry);

        // With 4 slots the output is 24 + 4*312 + 256 + 16 = 1544 bytes.
        var outFile = new byte[24 + GetLicenseSlotCount() * 312 + 256 + 16];
        // 252 bytes per slot hold an 8-byte file time followed by 61 ints of 4 bytes (244 bytes).
        keyBytes = new byte[GetLicenseSlotCount() * 252];

        for (int i = 0; i < GetLicenseSlotCount(); i++)
        {
            if (fileType == LicFileTypes.Talon)
            {
                // Only the first 60 bytes of each 312-byte output slot are filled from the input;
                // the rest stays zero here.
                CopyBlock(inFile, 24 + i * 60, outFile, 24 + i * 312, 60);
            }
            else
            {
                CopyBlock(inFile, 24 + i * 312, outFile, 24 + i * 312, 60);
            }
        }
        //вставляем последние 16 байтов заголовка
        CopyBlock(inFile, 8, outFile, 8, 16);
        // The 256-byte block follows the slot area, so its input offset depends on the stride
        // while its output offset always uses 312.
        if (fileType == LicFileTypes.Talon)
        {
            CopyBlock(inFile, 24 + 60 * GetLicenseSlotCount(), outFile, 24 + 312 * GetLicenseSlotCount(), 256);
        }
        else
        {
            CopyBlock(inFile, 24 + 312 * GetLicenseSlotCount(), outFile, 24 + 312 * GetLicenseSlotCount(), 256);
        }

        // The last 16 bytes mark the output as TalonSigned.
        Buffer.BlockCopy(GetLicFileGuid(LicFileTypes.TalonSigned).ToByteArray(), 0, outFile, outFile.Length - 16, 16);

        //формируем для проверки правильности вставки
        var cMas = new byte[16 + 60 * ChannelLimits.GetProcessorCount() + 256];
        // Rebuilds the compact form 16 header bytes, then 60 bytes per slot, then the 256-byte
        // block, to compare against talonSigned.
        Buffer.BlockCopy(inFile, 8, cMas, 0, 16);
        if (fileType == LicFileTypes.Talon)
            Buffer.BlockCopy(inFile, 24 + 60 * ChannelLimits.GetProcessorCount(), cMas, 16 + 60 * ChannelLimits.GetProcessorCount(), 256);
        else
            Buffer.BlockCopy(inFile, 24 + 312 * ChannelLimits.GetProcessorCount(), cMas, 16 + 60 * ChannelLimits.GetProcessorCount(), 256);
        for (int i = 0; i < ChannelLimits.GetProcessorCount(); i++)
        {
            if (fileType == LicFileTypes.Talon)
                Buffer.BlockCopy(inFile, 24 + i * 60, cMas, 16 + i * 60, 60);
            else
                Buffer.BlockCopy(inFile, 24 + i * 312, cMas, 16 + i * 60, 60);
        }

        // Any difference in length or in a single byte aborts before anything is written to the
        // hasp or saved.
        if (cMas.Length != talonSigned.Length)
            throw new Exception("Все сломалось");

        for (int i = 0; i < cMas.Length; i++)
        {
            if (cMas[i] != talonSigned[i])
                throw new Exception("Все сломалось - у нас какая-то ошибка");
        }

        using (var ms = new MemoryStream(outFile))
        {
            using (var writer = new BinaryWriter(ms))
            {
                // Fills bytes 0..7, which no copy above touches, with the expiry value.
                writer.Write(dateOfExpiry);
                for (int i = 0; i < ChannelLimits.GetProcessorCount(); i++)
                {
                    writer.Seek(24 + i * 312 + 60, SeekOrigin.Begin);
                    // Counts set bits in this slot's 60 bytes of talonSigned and adds 16 per bit,
                    // e.g. 10 set bits give 160.
                    int urlLength = 0;
                    for (int j = 0; j < 3; j++)
                    {
                        var mm = new byte[20];
                        Buffer.BlockCopy(talonSigned, 16 + i * 60 + j * 20, mm, 0, 20);
                        for (int k = 0; k < 20; k++)
                        {
                            for (int n = 0; n < 8; n++)
                            {
                                if (((mm[k] >> n) & 1) == 1)
                                    urlLength += 16;
                            }
                        }
                    }

                    var timeNow = DateTime.Now.ToUniversalTime();
                    // Seeded from the date seed, so the same seed yields the same noise sequence.
                    var rand = new Random(LicenseSettings.GetDateSeed(DateTime.Now));
                    var hour = timeNow.Hour;
                    var minute = timeNow.Minute;
                    // Makes hour, minute and second three distinct indices. Example: hour 5,
                    // minute 5, second 6 becomes 5, 6, 7. Minute 59 with second 59 pushes second
                    // to 60, which is why lst has 61 entries.
                    if (minute == hour)
                        minute = minute + 1;
                    var second = timeNow.Second;
                    while (second == hour || second == minute)
                        second = second + 1;

                    // Filled with random noise; three entries are overwritten below.
                    int[] lst = new int[61];
                    for (int i3 = 0; i3 < lst.Length; i3++)
                        lst[i3] = rand.Next(int.MaxValue);
                    var factor1 = rand.Next(40000);
                    var factor2 = rand.Next(40000);
                    // Both factors are below 40000, so the product stays under 1.6e9 and fits an
                    // int.
                    var product = factor1 * factor2;
                    // The loop runs 2*bits times, and (hour + 1) / (timeNow.Hour + 1) is always 1,
                    // so each pass adds 1 and every odd pass subtracts 1. The net result is
                    // factor1*factor2 + bits; with 10 set bits, 20 passes give +10.
                    for (int i3 = 0; i3 < urlLength / 8; i3++)
                    {
                        product = product + (hour + 1) / (timeNow.Hour + 1);

                        var guids = new List<Guid>();
                        for (int j = 0; j < minute; j++)
                        {
                            guids.Add(Guid.NewGuid());
                            if (guids.Count > j)
                            {
                                guids[j] = guids[guids.Count - j - 1];
                            }
                        }

                        if (i3 % 2 != 0)
                            product = product - 1;
                    }
                    // Places the product and its two factors at the hour, minute and second
                    // indices among the noise.
                    lst[hour] = product;
                    lst[minute] = factor1;
                    lst[second] = factor2;
                    // Every entry is XORed with the seed from the UTC time, which may differ from
                    // the local-time seed used for the generator.
                    var foundDate = LicenseSettings.GetDateSeed(timeNow);
                    for (int i3 = 0; i3 < lst.Length; i3++)
                    {
                        lst[i3] = lst[i3] ^ foundDate;
                    }

                    byte[] bytes = null;
                    // BinaryWriter writes each int as 4 little-endian bytes, giving 244 bytes.
                    using (BinaryWriter writer2 = new BinaryWriter(new MemoryStream()))
                    {
                        for (int i2 = 0; i2 < lst.Length; i2++)
                        {
                            writer2.Write(lst[i2]);
                        }
                        bytes = ((MemoryStream)writer2.BaseStream).ToArray();
                    }
                    // The same file time is stored at the start of this slot's keyBytes record.
                    ConfigStorageWriter.WriteMemory(hasp, 0, bytes, timeNow.ToFileTimeUtc());

                    using (var ms2 = new MemoryStream(keyBytes))
                    {
                        using (var writer2 = new BinaryWriter(ms2))
                        {
                            // Record i occupies keyBytes[i*252 .. i*252+251].
                            writer2.Seek(i * 252, SeekOrigin.Begin);
                            writer2.Write(timeNow.ToFileTimeUtc());
                            writer2.Write(bytes);
                        }
                    }

                }
            }
        }
        // The output is saved only after all slots were processed without an exception.
        FileOps.SaveFile(AppPaths.GetConfigFolder6(), outFile);
    }
    public bool IsServerAvailable()
    {
        // Returns true unconditionally; nothing is checked.
        return true;
    }
    /// <summary>
    /// Shuts the server down in a fixed order. It announces the stop event first, stops senders,
    /// services and monitors, unsubscribes from channel and config events, clears channel
    /// definitions, handles the protection handle, and disposes the license checker and channel
    /// objects last.
    /// </summary>
    public void Release()
    {
        LogDebug("DistributeCameraSourceAnalysersStateChanged");
        var systemCoreEvent = CreateCoreEvent(CreateServerStoppingEvent(), CreateInitiator(SystemInitiatorTypes.ApplicationServer), EventCategories.Info);
        DistributeCoreEvent(systemCoreEvent);
        LogDebug("FinishReleasing");
        // The field is read once into a local, so the null check and the call use the same
        // reference.
        var sender = _archiveInfoToStorageSender;
        if (sender != null)
            StopArchiveSender(sender);

        ShutdownService(problemReporter);

        if (eventBridge != null)
        {
            DisposeOnvifServer(eventBridge);
            eventBridge = null;
        }

        DisposeBase();
        smartInfoCollector = null;
        driverStatus?.Dispose();
        isConnected = true;
        isReplicating = true;
        // The disk monitor is asked to stop early; the blocking wait of up to 15000 ms comes
        // later, after event processors stop and handlers are detached.
        diskMonitor.BeginStop();
        diskMonitor.StopProcessing();
        isClosing = true;
        ReleaseStaticSubscription();
        ReleaseStaticTimer();
        if (readLock != null)
            ShutdownSource(readLock);
        if (writeLock != null)
            ShutdownSource(writeLock);
        if (lockObject != null)
            ShutdownSource(lockObject);
        if (configWatcher != null)
            ShutdownSession(configWatcher);
        if (serverEventsSink != null)
            Dispose(serverEventsSink);
        if (archiveContext != null)
            ShutdownArchiveManager(archiveContext);
        if (alertDispatcher != null)
            WaitTask(RunAsyncOperation(alertDispatcher), "Stopping_AlertDispatcher");

        LogDebug("Сreating_ServerSettingsSender");
        if (frameSource != null)
            ShutdownSessionHandle(frameSource);
        // Pending operations are stopped only when no stop is already underway.
        if (!isStopping)
            StopPendingOperations();
        var synchronizer = configSynchronizer;
        if (synchronizer != null)
            DisposeResource(synchronizer);

        LogDebug("Stopping_EventProcessors");
        StopEventProcessors();
        // All real-time channels are removed before their stop and start handlers are detached.
        rtChannelController.RemoveAllRtChannels();
        rtChannelController.RtChannelStoped -= OnChannelRemoved;
        rtChannelController.RtChannelStarted -= OnChannelChanged;
        UnsubscribeCriticalServerChanged(_commonConfigController, OnCriticalServerChanged);
        UnsubscribeServerChanged(_commonConfigController, OnServerChanged);
        UnsubscribeCommonConfigChanging(_commonConfigController, CommonConfigControllerOnCommonConfigChanging);

        LogDebug("Unsubscribed_ConfigEvents");
        if (archiveContext != null)
        {
            // The archive context gets the 120000 value before the field is nulled, so no later
            // step reuses it.
            HasStateFlag(archiveContext, 120000);
            archiveContext = null;
        }
        diskMonitor.WaitForStop(15000);

        // _myChannelsDefs is cleared while holding licenseLock; the replication list is cleared
        // without it.
        lock (licenseLock)
        {
            _myChannelsDefs.Clear();
        }
        _myReplicationChannelsDefs.Clear();

        ResetServerState(serverStateHolder);

        LogDebug("Сreating_Connection_Managers");
        // With protection present and loaded, the guardant handle is set to enabled; without
        // protection the hasp object is released. A failure is only logged, so the remaining
        // teardown still runs.
        try
        {
            if (IsProtectionPresent())
            {
                if (isLoaded)
                    SetGuardantHandleEnabled(guardantHandle, true);
            }
            else
                ReleaseObject(hasp);
        }
        catch (Exception ex)
        {
            LogError(ex, "_4XLCSRX21GCs7v6Ly9PPyg89Q1y");
        }
        diskMonitor.ClearChannels();
        diskMonitor.Reset();

        FinishProcessing(archiveService);
        Dispose(licenseChecker);
        // Same single-read pattern as above for the subscription and the registry.
        var changeSender = channelSubscription;
        if (changeSender != null)
            Dispose(changeSender);
        var registry = channelRegistry;
        if (registry != null)
            Dispose(registry);
    }
    /// <summary>
    /// Reloads channel settings without a full release. It drops the subscription and static
    /// resources, waits for the worker thread, and in maintenance mode rebuilds each channel kind
    /// from the config difference. It then pushes the set of changed and removed channel ids to
    /// every device analyser.
    /// </summary>
    public void ReInitSettings()
    {
        if (channelSubscription != null)
        {
            Dispose(channelSubscription);
            // Nulled so the next initialisation can tell it has to be created again.
            channelSubscription = null;
        }
        ReleaseStaticSubscription();
        ReleaseStaticTimer();
        if (readLock != null)
            ShutdownSource(readLock);
        if (writeLock != null)
            ShutdownSource(writeLock);
        if (lockObject != null)
            ShutdownSource(lockObject);
        // Blocks until the worker thread ends, so it no longer touches the lists cleared below.
        if (workerThread != null && IsThreadAlive(workerThread))
            JoinThread(workerThread);

        // Change lists start empty, because ReInitOneChannelType only appends to them.
        lifecycleHost.ClearChangedChannels();
        _changeChannels.Clear();
        _changeReplicationChannels.Clear();

        var changedAnalystList = new List<Guid>();
        if (isMaintenance)
        {
            // Despite its name, this list collects the template GUIDs whose settings changed
            // between the old and current common config.
            List<Guid> emptyList = new List<Guid>();
            Guid wpg = Guid.Parse("ef0cc972-51d5-4815-9feb-f0dcd689fd87");
            Guid msg = Guid.Parse("25e5792e-4f07-464f-a22d-936725047d51");
            Guid hrk = Guid.Parse("dc13161b-5e9f-4e82-9cb3-31eac11318e3");
            Guid ivk = Guid.Parse("1ddb1f82-8bc7-42c5-844a-1a1ebb4b407e");
            Guid lpa = Guid.Parse("8b0fbfc4-f10a-4a9f-8e60-df6039523b8d");
            Guid tdh = Guid.Parse("805b431d-f475-4bd4-9a5b-9e59c2f9fba9");

            AddIfNeedsReInit(wpg, emptyList);
            AddIfNeedsReInit(msg, emptyList);
            AddIfNeedsReInit(hrk, emptyList);
            AddIfNeedsReInit(ivk, emptyList);
            AddIfNeedsReInit(lpa, emptyList);
            AddIfNeedsReInit(tdh, emptyList);

            // changedAnalystList is passed as the output list of changed and removed channel ids,
            // and emptyList as the list of changed templates.
            ReInitOneChannelType(changedAnalystList, GetMyChannels(GetCommonConfig(_commonConfigController), ServerId), _myChannelsDefsOld,
                _changeChannels, diskMonitor.GetLocker(),
                rtChannelController.GetAllRealTimeCameraChannels(), ChannelInServerType.Default, emptyList);
            ReInitOneChannelType(changedAnalystList, GetMyReservedChannels(GetCommonConfig(_commonConfigController), ServerId), lifecycleHost.MyAllReservedChannelsDefsOld,
                lifecycleHost.ChangeReservedChannels, diskMonitor.GetLocker(),
                rtChannelController.GetAllRealTimeCameraChannels(), ChannelInServerType.Reserved, emptyList);
            // Replication passes null real-time channels, so no camera channel is torn down for
            // that kind.
            ReInitOneChannelType(changedAnalystList, GetMyReplicationChannels(GetCommonConfig(_commonConfigController), ServerId), _myReplicationChannelsDefsOld,
             _changeReplicationChannels, diskMonitor.GetLocker(), null, ChannelInServerType.Replication, emptyList);
        }
        lock (licenseLock)
        {
            _myChannelsDefs.Clear();
        }

        _myReplicationChannelsDefs.Clear();
        // Entries with a null value, or whose analyser lookup gives null, are skipped; each
        // remaining analyser receives the full id list.
        foreach (var kvp in GetDeviceRegistrations())
        {
            if (kvp.Value != null)
            {
                ChannelAnalyser analyser = GetDeviceState(kvp.Value);
                if (analyser != null)
                {
                    SetAttachedIds(analyser, changedAnalystList);
                }
            }
        }

        LogDebug("Сreating_Connection_Managers");
        try
        {
            // Mirrors the block in Release but sets the guardant handle to disabled; errors are
            // logged and swallowed.
            if (IsProtectionPresent())
            {
                if (isLoaded)
                    SetGuardantHandleEnabled(guardantHandle, false);
            }
            else
                ReleaseObject(hasp);
        }
        catch (Exception ex)
        {
            LogError(ex, "ReInitSettingsСreating_Connection_ManagersError");
        }
    }
    /// <summary>
    /// Adds template_uid when its stored settings differ between the current and the old common
    /// config. A template missing from one config leaves that side at its default value, and the
    /// comparison is left to AreByteArraysEqual.
    /// </summary>
    private void AddIfNeedsReInit(Guid template_uid, List<Guid> listCh)
    {
        bool cellHasTemplate = GetPluginSettings(GetCommonConfig(_commonConfigController)).TryGetValue(template_uid, out var templateCode1);
        bool old_cellHasTemplate = GetPluginSettings(_oldCommonConfig).TryGetValue(template_uid, out var StTemplateCode);
        if (!AreByteArraysEqual(templateCode1, StTemplateCode))
            listCh.Add(template_uid);
    }
    /// <summary>
    /// Returns the diskMonitor channel for the given kind if that kind's check passes, otherwise
    /// null. The Replication case is gated by the result of RemoveAnalystId.
    /// </summary>
    private ChannelAnalyser2 RtReservedBackEndsGetTechnicalSubnetContainer(Guid guid, ChannelInServerType type)
    {
        if (type == ChannelInServerType.Default && HasChannelConfig(diskMonitor, guid))
            return diskMonitor.GetDefaultChannel(guid);
        if (type == ChannelInServerType.Reserved && HasAnalystId(diskMonitor, guid))
            return diskMonitor.GetReservedChannel(guid);
        if (type == ChannelInServerType.Replication && RemoveAnalystId(diskMonitor, guid))
            return diskMonitor.GetReplicationChannel(guid);
        return null;
    }
    /// <summary>
    /// Removes the diskMonitor entry of the given kind under the same checks the getter uses.
    /// </summary>
    private void RtReservedBackStopTechnicalSubnetContainer(Guid guid, ChannelInServerType type)
    {
        if (type == ChannelInServerType.Default && HasChannelConfig(diskMonitor, guid))
            diskMonitor.RemoveDefaultChannel(guid);
        if (type == ChannelInServerType.Reserved && HasAnalystId(diskMonitor, guid))
            diskMonitor.RemoveReservedChannel(guid);
        if (type == ChannelInServerType.Replication && RemoveAnalystId(diskMonitor, guid))
            diskMonitor.RemoveReplicationChannel(guid);

    }
    /// <summary>
    /// Diffs new against old definitions by channel id. Matched channels whose settings differ, or
    /// whose attached analysts include a changed template, are stopped and queued as changed;
    /// unmatched new ones are queued as added; unmatched old ones are stopped as removed. Example:
    /// old [A, B], new [B, C]: B is compared, C is added, A is removed, and sBool ends as [false,
    /// true].
    /// </summary>
    private void ReInitOneChannelType(List<Guid> changedAndRemovedChannels, List<SecChannel> oneChannelsDefs, List<SecChannel> oneChannelsDefsOld, List<SecChannel> oneChangeChannels, object analysersLocker, IEnumerable<RealTimeCameraChannel> rtChannelsOrNull, ChannelInServerType type, List<Guid> changedAnalystList)
    {
        bool isOneChanel = false;
        var listOfChangedOneSdkReceivers = new List<Guid>();
        // sBool[k] records whether old definition k found a counterpart in the new list.
        var sBool = new bool[oneChannelsDefsOld.Count];
        foreach (var comSettingChannel in oneChannelsDefs)
        {
            int boolIndex = 0;
            foreach (var oldSettChannel in oneChannelsDefsOld)
            {
                if (GetChannelId(comSettingChannel) == GetChannelId(oldSettChannel))
                {
                    isOneChanel = true;
                    sBool[boolIndex] = true;
                    bool needUpdate1 = !AreChannelSettingsEqual(comSettingChannel, oldSettChannel);

                    var listContainsChannelWithChangedAnalystics = false;
                    foreach (var changedAnalystChannel in changedAnalystList)
                    {
                        if (GetAttachedAnalysts(comSettingChannel).Contains(changedAnalystChannel))
                        {
                            listContainsChannelWithChangedAnalystics = true;
                            break;
                        }
                    }

                    // Both flags are already computed, so the non-short-circuit | changes nothing
                    // here.
                    if (needUpdate1 | listContainsChannelWithChangedAnalystics)
                    {
                        ChannelAnalyser2 backEnd = null;
                        // The change list, the id list and the backend stop are updated together
                        // under analysersLocker. Ids are added only once, even when later passes
                        // meet them again.
                        lock (analysersLocker)
                        {
                            Guid guid = GetChannelId(comSettingChannel);
                            oneChangeChannels.Add(comSettingChannel);
                            if (!changedAndRemovedChannels.Contains(GetChannelId(comSettingChannel)))
                                changedAndRemovedChannels.Add(GetChannelId(comSettingChannel));
                            backEnd = RtReservedBackEndsGetTechnicalSubnetContainer(guid, type);
                            // A backend is stopped only if the old definition was enabled; its id
                            // is kept for the wait and removal below.
                            if (!IsChannelDisabled(oldSettChannel) && backEnd != null)
                            {
                                StopChannelSubsystem(backEnd);
                                listOfChangedOneSdkReceivers.Add(guid);
                            }

                        }
                        // The real-time channel is found by its old id, and the new id is the same
                        // because the two matched.
                        if (rtChannelsOrNull != null)
                        {
                            if (!IsChannelDisabled(oldSettChannel) && rtChannelController.IsRealTimeCameraChannelExist(GetChannelId(oldSettChannel)))
                            {
                                var realTimeCameraChannel = rtChannelController.GetRealTimeCameraChannel(GetChannelId(oldSettChannel));
                                StopEventsProcessing(realTimeCameraChannel);
                                FullStopReceivingFrames(realTimeCameraChannel);
                                DisposeCameraChannel(realTimeCameraChannel);
                                rtChannelController.RemoveRtChannel(GetChannelId(comSettingChannel));
                            }
                        }
                    }
                }
                boolIndex++;
            }
            // No old definition had this id, so the channel is new and goes to the change list
            // without stopping anything.
            if (!isOneChanel)
                oneChangeChannels.Add(comSettingChannel);
            isOneChanel = false;
        }
        // Runs outside the lock: each stopped backend gets up to the 60000 value to settle before
        // its diskMonitor entry is removed.
        foreach (var lc in listOfChangedOneSdkReceivers)
        {
            var BackEnd = RtReservedBackEndsGetTechnicalSubnetContainer(lc, type);
            if (BackEnd != null && !HasChannelStateFlag(BackEnd, 60000))
                IsChannelSubsystemActive(BackEnd);

            RtReservedBackStopTechnicalSubnetContainer(lc, type);
        }
        // Cleared so the removal pass below collects its own ids.
        listOfChangedOneSdkReceivers.Clear();
        for (int i = 0; i < oneChannelsDefsOld.Count; i++)
        {
            // An old definition that nothing matched is treated as removed, with the same stop
            // steps as a changed one.
            if (!sBool[i])
            {
                var oneDefOld = oneChannelsDefsOld[i];
                lock (analysersLocker)
                {
                    Guid guid = GetChannelId(oneDefOld);
                    if (!changedAndRemovedChannels.Contains(guid))
                        changedAndRemovedChannels.Add(guid);
                    var backEnd = RtReservedBackEndsGetTechnicalSubnetContainer(guid, type);
                    if (!IsChannelDisabled(oneDefOld) && backEnd != null)
                    {
                        StopChannelSubsystem(backEnd);
                        listOfChangedOneSdkReceivers.Add(guid);
                    }
                }
                if (rtChannelsOrNull != null)
                {
                    if (!IsChannelDisabled(oneDefOld) && rtChannelController.IsRealTimeCameraChannelExist(GetChannelId(oneDefOld)))
                    {
                        var realTimeCameraChannel = rtChannelController.GetRealTimeCameraChannel(GetChannelId(oneDefOld));
                        StopEventsProcessing(realTimeCameraChannel);
                        FullStopReceivingFrames(realTimeCameraChannel);
                        DisposeCameraChannel(realTimeCameraChannel);
                        rtChannelController.RemoveRtChannel(GetChannelId(oneDefOld));
                    }
                }
            }
        }
        // Same wait-and-remove pass for the removed channels.
        foreach (var lc in listOfChangedOneSdkReceivers)
        {
            var BackEnd = RtReservedBackEndsGetTechnicalSubnetContainer(lc, type);
            if (BackEnd != null && !HasChannelStateFlag(BackEnd, 60000))
                IsChannelSubsystemActive(BackEnd);

            RtReservedBackStopTechnicalSubnetContainer(lc, type);
        }

    }
    public ServerSettings ServerSettings
    {
        get
        {
            // The read is made under stateLock, so it is ordered with any writer that takes the
            // same lock.
            lock (stateLock)
            {
                return _serverSettings;
            }
        }
    }
}
