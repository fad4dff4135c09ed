/*
 * Converts a channel's archive configuration to and from its REST form. Export copies values,
 * inverting the channel's on flags into the REST disabled flags. Import applies only non-null REST
 * fields. It rejects negative or crossed retention days and clamps the pre- and post-motion
 * recording times and the limited frame rate into ranges from ConfigDefaults.LevelDefaults. It
 * ends with a device-archive check that asks the injected DeviceCapabilities whether the channel's
 * device type supports an archive.
 */
using System;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.Channels;

class ArchiveSettingsMapper
{
    /// <summary>
    /// Used only to ask whether a device type supports an archive.
    /// </summary>
    private readonly DeviceCapabilities _chStorage;

    #region Constructors

    public ArchiveSettingsMapper(DeviceCapabilities chStorage)
    {
        _chStorage = chStorage;
    }   
   
    #endregion

    #region Export

    public RestArchiveSettings ToRestArchiveSettings(Gardalor.Config.SecChannel secChannel)
    {
        // Archiving and sound are negated because the REST side expresses them as disabled flags.
        return new RestArchiveSettings
        {
            ArchivingDisabled = !secChannel.ArchiveEnabled,
            ArchivingMode = secChannel.ArchiveMode,
            ArchivingVideoStreamType = secChannel.ArchiveStreamType,

            ArchivingMinDeepnessInDays = secChannel.ArchiveMinDeepnessInDays,
            ArchivingMaxDeepnessInDays = secChannel.ArchiveMaxDeepnessInDays,

            ArchivingSoundDisabled = !secChannel.IsSoundRecOn,

            PreMotionDetectionRecSecs = secChannel.ArcPreMDRecTime,
            PostMotionDetectionRecSecs = secChannel.ArcPostMDRecTime,

            LimitRecordFpsAndOnlyIndepFramesEnabled = secChannel.ArcRecTempEnabled,
            LimitedRecordFps = (int)secChannel.ArcRecTemp,

            DeviceArchiveEnabled = secChannel.IsUseDeviceArchive,
            DeviceArchiveAutoSynchronizationEnabled = secChannel.DeviceArchiveSynchronization
        };
    }

    #endregion

    #region Import
    
    /// <summary>
    /// Fields are written as they are checked, so an exception part-way through leaves earlier
    /// fields already changed on the channel.
    /// </summary>
    public void ModifySecChannel(
        SecChannel secChannel,
        RestArchiveSettings settings)
    {
        if (settings.ArchivingDisabled != null)
            secChannel.ArchiveEnabled = !settings.ArchivingDisabled.Value;
        
        if (settings.ArchivingMode != null)
            secChannel.ArchiveMode = settings.ArchivingMode.Value;

        if (settings.ArchivingVideoStreamType != null)
            secChannel.ArchiveStreamType = settings.ArchivingVideoStreamType.Value;
        
        if (settings.ArchivingMinDeepnessInDays != null)
        {
            var minDeepnessInDaysValue = settings.ArchivingMinDeepnessInDays.Value;
            // Negative day counts are rejected; zero passes.
            if (minDeepnessInDaysValue < 0) throw new Gardalor.ClientServer.Rest.Exceptions.RestParsingException(string.Format("value of {0} ({1}) is smaller than 0",
                NameOf.NameOf.Property(() => settings.ArchivingMinDeepnessInDays),
                minDeepnessInDaysValue));
            secChannel.ArchiveMinDeepnessInDays = minDeepnessInDaysValue;
        }
        
        if (settings.ArchivingMaxDeepnessInDays != null)
        {
            var maxDeepnessInDaysValue = settings.ArchivingMaxDeepnessInDays.Value;
            if (maxDeepnessInDaysValue < 0) throw new Gardalor.ClientServer.Rest.Exceptions.RestParsingException(string.Format("value of {0} ({1}) is smaller than 0",
                NameOf.NameOf.Property(() => settings.ArchivingMaxDeepnessInDays),
                maxDeepnessInDaysValue));
            secChannel.ArchiveMaxDeepnessInDays = maxDeepnessInDaysValue;
        }

        // Runs when either bound was supplied and compares the channel's values, so a single
        // supplied bound is checked against the stored other one. A max of 0 skips the check: min
        // 10 with max 5 throws, but min 10 with max 0 is accepted.
        if ((settings.ArchivingMinDeepnessInDays != null) || (settings.ArchivingMaxDeepnessInDays != null))
        {
            if ((secChannel.ArchiveMaxDeepnessInDays > 0) && (secChannel.ArchiveMaxDeepnessInDays < secChannel.ArchiveMinDeepnessInDays))
                throw new Gardalor.ClientServer.Rest.Exceptions.RestParsingException(string.Format("value of {0} is smaller than value of {1}",
                    NameOf.NameOf.Property(() => settings.ArchivingMaxDeepnessInDays),
                    NameOf.NameOf.Property(() => settings.ArchivingMinDeepnessInDays)));
        }

        if (settings.ArchivingSoundDisabled != null)
            secChannel.IsSoundRecOn = !settings.ArchivingSoundDisabled.Value;

        if (settings.PreMotionDetectionRecSecs != null)
            secChannel.ArcPreMDRecTime = settings.PreMotionDetectionRecSecs.Value;
        // Clamping runs whether or not the field was supplied, so any import also pulls a stored
        // pre-motion time into the MinimumLevel to MaximumLevel range.
        if (secChannel.ArcPreMDRecTime < ConfigDefaults.LevelDefaults.MinimumLevel)
            secChannel.ArcPreMDRecTime = ConfigDefaults.LevelDefaults.MinimumLevel;
        if (secChannel.ArcPreMDRecTime > ConfigDefaults.LevelDefaults.MaximumLevel)
            secChannel.ArcPreMDRecTime = ConfigDefaults.LevelDefaults.MaximumLevel;

        if (settings.PostMotionDetectionRecSecs != null)
            secChannel.ArcPostMDRecTime = settings.PostMotionDetectionRecSecs.Value;
        // The post-motion time is held between DefaultLevel and ThresholdLevel, again whether or
        // not the request set it.
        if (secChannel.ArcPostMDRecTime < ConfigDefaults.LevelDefaults.DefaultLevel)
            secChannel.ArcPostMDRecTime = ConfigDefaults.LevelDefaults.DefaultLevel;
        if (secChannel.ArcPostMDRecTime > ConfigDefaults.LevelDefaults.ThresholdLevel)
            secChannel.ArcPostMDRecTime = ConfigDefaults.LevelDefaults.ThresholdLevel;

        if (settings.LimitRecordFpsAndOnlyIndepFramesEnabled != null)
            secChannel.ArcRecTempEnabled = settings.LimitRecordFpsAndOnlyIndepFramesEnabled.Value;
        if (settings.LimitedRecordFps != null)
            secChannel.ArcRecTemp = settings.LimitedRecordFps.Value;
        // The limited frame rate only gets a lower bound, BaseLevel.
        if (secChannel.ArcRecTemp < ConfigDefaults.LevelDefaults.BaseLevel)
            secChannel.ArcRecTemp = ConfigDefaults.LevelDefaults.BaseLevel;


        if (settings.DeviceArchiveEnabled != null)
            secChannel.IsUseDeviceArchive = settings.DeviceArchiveEnabled.Value;

        if (settings.DeviceArchiveAutoSynchronizationEnabled != null)
        {
            secChannel.DeviceArchiveSynchronization = settings.DeviceArchiveAutoSynchronizationEnabled.Value;
        }

        // Must run after the assignments above, since it reads the sync flag just set and may
        // override it.
        CheckDeviceArchive(secChannel, settings);
    }
    #endregion

    /// <summary>
    /// For device types without archive support, only an explicit true DeviceArchiveEnabled in this
    /// request throws. Null or false pass, and a true already stored on the channel is not checked.
    /// Synchronization is forced off, so a requested true is replaced.
    /// </summary>
    private void CheckDeviceArchive(SecChannel secChannel, RestArchiveSettings settings)
    {
        if (!_chStorage.ArchiveIsSupported(secChannel.DevTypeId))
        {
            if (settings.DeviceArchiveEnabled == true)
                throw new Gardalor.ClientServer.Rest.Exceptions.RestParsingException(String.Format("value of {0} is incorrect",
                    NameOf.NameOf.Property(() => settings.DeviceArchiveEnabled)));

            if (secChannel.DeviceArchiveSynchronization)
                secChannel.DeviceArchiveSynchronization = false;
        }
    }
}
