/*
 * Translates a channel's motion detection flags, analysis rate and detection zones between
 * SecChannel and the REST motion detector objects. Reading reports the frame-selection flags only
 * for channels in MdConfigModes.All. For channels in Normal mode it also copies the channel-level
 * minimum object size into the first zone. Writing first converts any non-All channel to All mode
 * and then applies the flags, the rate and the zone list. Last, it checks the camera model's
 * registered streams for a built-in detector.
 */
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.Channels;
using System;
using System.Linq;

internal class MotionDetectorMapper
{
    public RestMotionDetectorSettings ToRestMotionDetectorSettings(SecChannel secChannel)
    {
        // The two frame flags come from three stored values. In All mode, optimized analysis plus
        // I-frame-only reads as DetectOnlyIndependentFrames, and non-optimized analysis plus
        // IsUseAnalyzeTemp reads as CustomFpsEnabled. In any other mode both are reported false.
        RestMotionDetectorSettings settings = new RestMotionDetectorSettings
        {
            BuildInCameraDetectorEnabled = secChannel.IsCamMDEnabled,
            GenerationOfEventMotionStartAndEndEnabled = secChannel.MotionStartEndEventEnabled,
            DetectOnlyIndependentFrames = secChannel.MdConfigMode == MdConfigModes.All && secChannel.IsUseOprimizedAnalyzeTemp && secChannel.UseOnlyIFrame,
            CustomFpsEnabled = secChannel.MdConfigMode == MdConfigModes.All && !secChannel.IsUseOprimizedAnalyzeTemp && secChannel.IsUseAnalyzeTemp,
            CustomFpsValue = secChannel.AnalyzeTemp,
            Zones = secChannel.Zones.Select(CreateRestMotionDetectorZone).ToList()
        };
        FixRestZonesUpgrade25(secChannel, settings);
        return settings;
    }

    /// <summary>
    /// Null fields keep their stored value. Both frame flags may be sent together, and
    /// CustomFpsEnabled is applied second, so true for both ends with custom rate on and
    /// I-frame-only off.
    /// </summary>
    public void ModifySecChannel(SecChannel secChannel, RestMotionDetectorSettings settings)
    {
        // Must run first, because it can replace every zone with one default zone, which the zone
        // list below then edits or removes.
        MakeZonesUpgrade25(secChannel);

        if (settings.BuildInCameraDetectorEnabled != null)
        {
            secChannel.IsCamMDEnabled = (bool)settings.BuildInCameraDetectorEnabled;
        }
        if (settings.GenerationOfEventMotionStartAndEndEnabled != null)
        {
            secChannel.MotionStartEndEventEnabled = (bool)settings.GenerationOfEventMotionStartAndEndEnabled;
        }

        if (settings.DetectOnlyIndependentFrames != null)
        {
            secChannel.UseOnlyIFrame = (bool)settings.DetectOnlyIndependentFrames;
            if (settings.DetectOnlyIndependentFrames == true)
            {
                secChannel.IsUseOprimizedAnalyzeTemp = true;
                secChannel.IsUseAnalyzeTemp = false;
            }
        }
        if (settings.CustomFpsEnabled != null)
        {
            secChannel.IsUseAnalyzeTemp = (bool)settings.CustomFpsEnabled;
            if (settings.CustomFpsEnabled == true)
            {
                secChannel.IsUseOprimizedAnalyzeTemp = false;
                secChannel.UseOnlyIFrame = false;
            }
        }

        if (settings.CustomFpsValue != null)
        {
            var steramTemp = settings.CustomFpsValue;
            // A value below ConfigDefaults.FlagDefaults.DefaultFlag is raised to it before the
            // cast to int.
            if (steramTemp < ConfigDefaults.FlagDefaults.DefaultFlag)
            {
                steramTemp = ConfigDefaults.FlagDefaults.DefaultFlag;
            }
            secChannel.AnalyzeTemp = (int)steramTemp;
        }

        //Если метод анализа достался старый по наследству, и он старт почему то не удачный, то мы его меняем на новый по умочанию
        if (secChannel.UseOnlyIFrame == false && !secChannel.IsUseAnalyzeTemp)
        {
            // Reached when neither I-frame-only nor custom rate is in effect after the updates
            // above, for example when both are sent as false, and the channel then uses optimized
            // analysis.
            secChannel.IsUseOprimizedAnalyzeTemp = true;
            secChannel.UseOnlyIFrame = false;
            secChannel.IsUseAnalyzeTemp = false;
        }
        ModifyZones(secChannel, settings);

        // Runs last, so if it throws, the flags and zones above have already been written to
        // secChannel.
        CheckAndRepairProblems(secChannel, settings);
    }

    /// <summary>
    /// In Normal mode the channel-level MinObjHeight and MinObjWidth overwrite the values read from
    /// the first zone, and an empty zone list is left as it is.
    /// </summary>
    private static void FixRestZonesUpgrade25(SecChannel secChannel, RestMotionDetectorSettings settings)
    {
        if (secChannel.MdConfigMode != MdConfigModes.Normal)
        {
            return;
        }
        if (settings.Zones.Count <= 0)
        {
            return;
        }
        settings.Zones[0].MinObjHeight = secChannel.MinObjHeight;
        settings.Zones[0].MinObjWidth = secChannel.MinObjWidth;
    }

    /// <summary>
    /// Acts only on channels not yet in All mode. These get optimized analysis and lose all their
    /// zones, which are replaced by one zone named with number 1 that carries the channel-level
    /// minimum object size. The ToList copy lets zones be removed while iterating.
    /// </summary>
    private void MakeZonesUpgrade25(SecChannel secChannel)
    {
        if (secChannel.MdConfigMode == MdConfigModes.All)
        {
            return;
        }

        secChannel.MdConfigMode = MdConfigModes.All;
        secChannel.IsUseOprimizedAnalyzeTemp = true;
        secChannel.UseOnlyIFrame = false;
        secChannel.IsUseAnalyzeTemp = false;
        foreach (MDZoneDef zone in secChannel.Zones.ToList())
        {
            secChannel.RemoveZone(zone);
        }

        MDZoneDef newZone = new MDZoneDef
        {
            Name = string.Format(Localization.Strings.Configurator.ChannelSettingsEditor.ZoneDefaultName, 1),
            MinObjWidth = secChannel.MinObjWidth,
            MinObjHeight = secChannel.MinObjHeight
        };
        secChannel.AddZone(newZone);
    }

    /// <summary>
    /// Scans every media stream registered for the channel's DevTypeId, and counts the detector as
    /// supported if any stream has the MotionDetection bit set. Without support, a request to
    /// enable the detector throws, and an already enabled one is switched off along with
    /// IsMotionDetectorEnabled.
    /// </summary>
    private void CheckAndRepairProblems(SecChannel secChannel, RestMotionDetectorSettings settings)
    {
        bool cameraDetectorSupported = false;
        foreach (Gardalor.IpDevices.Registration.MediaStream_RegInfo mediaStreamRegInfo in CameraServiceFactory.GetInstance().RtfrReferences[secChannel.DevTypeId].Values)
        {
            if ((mediaStreamRegInfo.Capabilities.SupportedStreamTypes & global::Gardalor.IpDevices.ChannelStreamTypes.MotionDetection) != 0)
            {
                cameraDetectorSupported = true;
            }
        }
        if (!cameraDetectorSupported)
        {
            if (settings.BuildInCameraDetectorEnabled == true)
            {
                throw new RestParsingException($"value of {nameof(settings.BuildInCameraDetectorEnabled)} is incorrect");
            }
            if (secChannel.IsCamMDEnabled)
            {
                secChannel.IsCamMDEnabled = false;
                secChannel.IsMotionDetectorEnabled = false;
            }
        }
    }
    /// <summary>
    /// A null list leaves the zones unchanged, while an empty list removes every zone, since no
    /// stored zone then matches any id in it.
    /// </summary>
    private void ModifyZones(SecChannel secChannel, RestMotionDetectorSettings settings)
    {
        if (settings.Zones == null)
        {
            return;
        }
        RemoveMissingZones(secChannel, settings);
        // Removal runs first, so the ids in the request decide which stored zones survive before
        // each one is updated or created.
        settings.Zones.ForEach(zone => ModifySecChannel(secChannel, zone));
    }
    private void RemoveMissingZones(SecChannel secChannel, RestMotionDetectorSettings settings)
    {
        secChannel.Zones.Where(zoneDef => settings.Zones.All(zone => zone.Id != zoneDef.ZoneId)).ToList().ForEach(secChannel.RemoveZone);
    }

    public RestMotionDetectorZone CreateRestMotionDetectorZone(MDZoneDef zoneOld)
    {
        return new RestMotionDetectorZone
        {
            Id = zoneOld.ZoneId,
            Name = zoneOld.Name,
            MinObjHeight = zoneOld.MinObjHeight,
            MinObjWidth = zoneOld.MinObjWidth
        };
    }

    /// <summary>
    /// Updates the stored zone with the same Id, or creates one if none matches. An empty Id is
    /// given a fresh Guid, written back into restZone, so that zone is always created new. An empty
    /// Name keeps the old one. Sizes must lie in 0..1 inclusive, for example 0.5 is accepted and
    /// 1.2 throws.
    /// </summary>
    public void ModifySecChannel(SecChannel secChannel, RestMotionDetectorZone restZone)
    {
        if (restZone.Id == Guid.Empty)
        {
            restZone.Id = Guid.NewGuid();
        }
        MDZoneDef oldConfigZone = secChannel.Zones.FirstOrDefault(def => def.ZoneId == restZone.Id);
        if (oldConfigZone == null)
        {
            CreateNewZoneInSecChannel(secChannel, restZone);
            return;
        }
        if (!string.IsNullOrEmpty(restZone.Name))
        {
            oldConfigZone.Name = restZone.Name;
        }
        if (restZone.MinObjHeight != null)
        {
            if (restZone.MinObjHeight < 0 || restZone.MinObjHeight > 1)
            {
                throw new RestParsingException("value of minObjHeight should be from 0 to 1");
            }
            oldConfigZone.MinObjHeight = (float)restZone.MinObjHeight;
        }
        if (restZone.MinObjWidth != null)
        {
            if (restZone.MinObjWidth < 0 || restZone.MinObjWidth > 1)
            {
                throw new RestParsingException("value of minObjWidth should be from 0 to 1");
            }
            oldConfigZone.MinObjWidth = (float)restZone.MinObjWidth;
        }
    }

    /// <summary>
    /// The size checks run before AddZone, so an out-of-range value throws without adding the zone,
    /// and unset sizes keep the MDZoneDef defaults.
    /// </summary>
    private void CreateNewZoneInSecChannel(SecChannel secChannel, RestMotionDetectorZone restZone)
    {
        MDZoneDef newZone = new MDZoneDef(restZone.Id)
        {
            Name = string.IsNullOrWhiteSpace(restZone.Name) ? GenerateNewZoneName(secChannel) : restZone.Name
        };
        if (restZone.MinObjHeight != null)
        {
            if (restZone.MinObjHeight < 0 || restZone.MinObjHeight > 1)
            {
                throw new RestParsingException("value of minObjHeight should be from 0 to 1");
            }
            newZone.MinObjHeight = (float)restZone.MinObjHeight;
        }
        if (restZone.MinObjWidth != null)
        {
            if (restZone.MinObjWidth < 0 || restZone.MinObjWidth > 1)
            {
                throw new RestParsingException("value of minObjWidth should be from 0 to 1");
            }
            newZone.MinObjWidth = (float)restZone.MinObjWidth;
        }
        secChannel.AddZone(newZone);
    }

    private static string GenerateNewZoneName(SecChannel secChannel)
    {
        // The number comes from the zone count, for example two existing zones give number 3.
        int number = secChannel.Zones.Count() + 1;
        return string.Format(Localization.Strings.Configurator.ChannelSettingsEditor.ZoneDefaultName, number);
    }
}
