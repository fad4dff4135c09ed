using System;
using System.Collections.Generic;
using Gardalor.Analysis;

// The members of a channel that the configurator's camera editors read and write (its recording-only licence mark,
// the device archive's picture corrections, the analytics switches and the archive's thinning layers).

namespace Gardalor.Config
{
    public partial class SecChannel
    {
        /// <summary>The channel only records (a channel of the registrator licences: no live analytics).</summary>
        public bool IsOnlyRegistratorChannel { get; set; }

        /// <summary>The device archive's pictures are corrected (lens distortion) when they are taken.</summary>
        public bool SDVideoCorrectionEnabled { get; set; }

        /// <summary>The device archive's pictures are stabilised when they are taken.</summary>
        public bool SDVideoStabilizationEnabled { get; set; }

        /// <summary>The analytics plug-ins attached to the channel run.</summary>
        public bool UseAnalysts { get; set; } = true;

        public bool PerspectiveEnable { get; set; }

        /// <summary>Where the camera looks from (the index of the analytics' camera positions).</summary>
        public int CameraPositionIndex { get; set; }

        /// <summary>The time zone the device's clock keeps (the older camera and site editors set it).</summary>
        public TimeZoneInfo DeviceTimeZone { get; set; }

        /// <summary>The archive's playback speeds offered for the channel.</summary>
        public List<double> ArchivePlaybackSpeeds { get; set; } = new List<double> { 0.25, 0.5, 1, 2, 4, 8 };

        /// <summary>The attached analysts, the list that the editors change.</summary>
        public List<Guid> AttachedAnalystsForEditing
        {
            get { return AttachedAnalysts ?? (AttachedAnalysts = new List<Guid>()); }
        }

        public bool IsAttachedAnyAnalyst()
        {
            return AttachedAnalysts != null && AttachedAnalysts.Count > 0;
        }

        /// <summary>Whether the stream that the archive records is MJPEG.</summary>
        public bool IsArchivingStreamMjpeg()
        {
            var stream = ArchiveStreamType == StreamTypes.Alternative && UseAlternativeStream ? AlternativeStreamSettings : MainStreamSettings;
            return stream != null && stream.StreamFormat == VideoStreamFormats.MJPEG;
        }
    }

    /// <summary>The archive's thinning of a channel: two layers, each keeping fewer frames of older recordings.</summary>
    [Serializable]
    public class ArchiveThinningSettings
    {
        public ArchiveThinningLayerSettings Layer1 { get; set; } = new ArchiveThinningLayerSettings();

        public ArchiveThinningLayerSettings Layer2 { get; set; } = new ArchiveThinningLayerSettings();
    }

    /// <summary>A thinning layer: recordings older than MaxDeepnessInDays keep RequiredFps frames a second.</summary>
    [Serializable]
    public class ArchiveThinningLayerSettings
    {
        public ArchiveThinningLayerSettings()
        {
        }

        public ArchiveThinningLayerSettings(bool? layerEnabled, double maxDeepnessInDays, double minDeepnessInDays, double requiredFps)
        {
            LayerEnabled = layerEnabled;
            MaxDeepnessInDays = maxDeepnessInDays;
            MinDeepnessInDays = minDeepnessInDays;
            RequiredFps = requiredFps;
        }

        public bool? LayerEnabled { get; set; }

        public double MaxDeepnessInDays { get; set; }

        /// <summary>The depth of the archive the layer starts at (the older site editor's group value).</summary>
        public double MinDeepnessInDays { get; set; }

        public double RequiredFps { get; set; }
    }
}
