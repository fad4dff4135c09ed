using System;
using System.Collections.Generic;
using System.Windows;
using AutoVPRSPlugin.Util;

namespace AutoVPRSPlugin
{
    /// <summary>
    /// Per-channel settings of the plate plug-ins, missing from the repository and written from their callers (the
    /// AutoMarshal settings that derive from it, the Calvara analyst and the client's settings editors): what the
    /// plug-in does on the channel (recognition, barrier, direction, auto-saved plate images) and how the engine
    /// module reads plates (zones, plate sizes as fractions of the frame width, countries).
    /// </summary>
    [Serializable]
    public class ChannelSettings
    {
        public ChannelSettings()
        {
        }

        public ChannelSettings(ChannelSettings other)
        {
            PluginPlateAnaliseEnabled = other.PluginPlateAnaliseEnabled;
            PluginBarrierControlEnabled = other.PluginBarrierControlEnabled;
            PluginBarrierManualControlEnabled = other.PluginBarrierManualControlEnabled;
            PluginBarrierAutomaticControlEnabled = other.PluginBarrierAutomaticControlEnabled;
            IsBarrierSupportAutoClose = other.IsBarrierSupportAutoClose;
            PluginBarrierAutomaticCloseTimeDely = other.PluginBarrierAutomaticCloseTimeDely;
            DynamicDurationWithoutAccess = other.DynamicDurationWithoutAccess;
            DynamicOutputTimeout = other.DynamicOutputTimeout;
            TimeSecNotRecognizeSamePlate = other.TimeSecNotRecognizeSamePlate;
            DynamicOutputFrameCount = other.DynamicOutputFrameCount;
            PluginUseDirection = other.PluginUseDirection;
            PluginMotionDirection = other.PluginMotionDirection;
            PluginUseAutoSave = other.PluginUseAutoSave;
            AutoSaveFullPath = other.AutoSaveFullPath;
            AutoSaveMaxFolderSize = other.AutoSaveMaxFolderSize;
            ModuleEnableFastMode = other.ModuleEnableFastMode;
            ModuleEnableDebugLog = other.ModuleEnableDebugLog;
            PlateExtraAngleAnalise = other.PlateExtraAngleAnalise;
            ModuleEnableAutoScale = other.ModuleEnableAutoScale;
            ModuleEnableMotionDetector = other.ModuleEnableMotionDetector;
            PlateStarMax = other.PlateStarMax;
            PlateProbabilityMin = other.PlateProbabilityMin;
            PlateMinSize = other.PlateMinSize;
            PlateMaxSize = other.PlateMaxSize;
            FrameAnalisedZones = other.FrameAnalisedZones == null ? null : new List<Rect>(other.FrameAnalisedZones);
            DynamicComparableSymbolsMin = other.DynamicComparableSymbolsMin;
            PlateScaleFactorWidth = other.PlateScaleFactorWidth;
            PlateScaleFactorHeight = other.PlateScaleFactorHeight;
            PlatePixSizeMax = other.PlatePixSizeMax;
            PlatePixSizeMin = other.PlatePixSizeMin;
            AutoVPRSCountries = other.AutoVPRSCountries == null ? null : new List<AutoVPRSCountry>(other.AutoVPRSCountries);
            UsedCountries = other.UsedCountries == null ? null : new List<AutoVPRSCountry>(other.UsedCountries);
            AvailableFeatures = other.AvailableFeatures == null ? null : new List<int>(other.AvailableFeatures);
            UseConfCountrySettings = other.UseConfCountrySettings;
            IsAssignedSettingsSet = other.IsAssignedSettingsSet;
            IsAssignedSettings = other.IsAssignedSettings;
            MissedSettings = other.MissedSettings;
        }

        public bool PluginPlateAnaliseEnabled { get; set; }

        public bool PluginBarrierControlEnabled { get; set; }

        public bool PluginBarrierManualControlEnabled { get; set; }

        public bool PluginBarrierAutomaticControlEnabled { get; set; }

        public bool IsBarrierSupportAutoClose { get; set; }

        /// <summary>Seconds before an automatically opened barrier is closed.</summary>
        public int PluginBarrierAutomaticCloseTimeDely { get; set; }

        public int DynamicDurationWithoutAccess { get; set; }

        public int DynamicOutputTimeout { get; set; }

        /// <summary>Seconds within which the same plate is not reported again.</summary>
        public int TimeSecNotRecognizeSamePlate { get; set; }

        public int DynamicOutputFrameCount { get; set; }

        public int DynamicComparableSymbolsMin { get; set; }

        /// <summary>Whether the direction of a car is told: along <see cref="PluginMotionDirection"/> (in) or against it (out).</summary>
        public bool PluginUseDirection { get; set; }

        public VodiMotiondir PluginMotionDirection { get; set; }

        public bool PluginUseAutoSave { get; set; }

        public string AutoSaveFullPath { get; set; }

        /// <summary>Megabytes the auto-saved plate images may take.</summary>
        public int AutoSaveMaxFolderSize { get; set; }

        /// <summary>Null: the server's setting is used.</summary>
        public bool? ModuleEnableFastMode { get; set; }

        public bool ModuleEnableDebugLog { get; set; }

        public bool PlateExtraAngleAnalise { get; set; }

        public bool ModuleEnableAutoScale { get; set; }

        public bool ModuleEnableMotionDetector { get; set; }

        public int PlateStarMax { get; set; }

        public uint PlateProbabilityMin { get; set; }

        /// <summary>Smallest plate width as a fraction of the frame width; 0 when not set.</summary>
        public double PlateMinSize { get; set; }

        /// <summary>Largest plate width as a fraction of the frame width; 0 when not set.</summary>
        public double PlateMaxSize { get; set; }

        public double PlateScaleFactorWidth { get; set; }

        public double PlateScaleFactorHeight { get; set; }

        public int PlatePixSizeMax { get; set; }

        public int PlatePixSizeMin { get; set; }

        /// <summary>Zones of the frame (relative) where plates are read.</summary>
        public List<Rect> FrameAnalisedZones { get; set; }

        public List<AutoVPRSCountry> AutoVPRSCountries { get; set; }

        public List<AutoVPRSCountry> UsedCountries { get; set; }

        public List<int> AvailableFeatures { get; set; }

        /// <summary>The channel's own country list is used instead of the server's.</summary>
        public bool UseConfCountrySettings { get; set; }

        public bool IsAssignedSettingsSet { get; private set; }

        public bool IsAssignedSettings { get; private set; }

        public string MissedSettings { get; private set; }

        public static ChannelSettings Default() => new ChannelSettings { PluginPlateAnaliseEnabled = true };

        public static bool MinWidthMissed(double plateMinSize) => plateMinSize <= 0;

        public static bool MaxWidthMissed(double plateMaxSize) => plateMaxSize <= 0;

        /// <summary>Records whether the obligatory settings (plate sizes, zones) were given, and which were not.</summary>
        public void SetAssignedSettings(bool isSet, bool assigned, string missed)
        {
            IsAssignedSettingsSet = isSet;
            IsAssignedSettings = assigned;
            MissedSettings = missed;
        }
    }
}
