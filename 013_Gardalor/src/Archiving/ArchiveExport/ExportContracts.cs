using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving.ArchiveExport
{
    public enum ExportType
    {
        /// <summary>An MP4 file a channel.</summary>
        STANDARD = 0
    }

    public enum ExportArchiveErrorType
    {
        /// <summary>The archive held no frames that an MP4 file can take, or reading them failed.</summary>
        ARCHIVED_VIDEO_CONVERSION_ERROR,
        FILE_CREATION_ERROR,
        NOT_ENOUGH_SPACE_FOR_FILE
    }

    /// <summary>A channel to export.</summary>
    public class ChannelExportInfo
    {
        public ChannelExportInfo(Guid channelId, string name, bool useDeviceTime, RotationModes rotationMode, Guid devTypeId, bool addSound)
        {
            ChannelId = channelId;
            Name = name;
            UseDeviceTime = useDeviceTime;
            RotationMode = rotationMode;
            DevTypeId = devTypeId;
            AddSound = addSound;
        }

        public Guid ChannelId { get; private set; }
        public string Name { get; private set; }
        public bool UseDeviceTime { get; private set; }
        public RotationModes RotationMode { get; private set; }
        public Guid DevTypeId { get; private set; }
        public bool AddSound { get; private set; }
    }

    /// <summary>What to export: the channels (one file each, in the order of the file names), the interval, the frame rate.</summary>
    public class ExportArchiveRequest
    {
        public ExportArchiveRequest(List<ChannelExportInfo> channels, bool withoutDeviceTime, DateTime from, DateTime to, ExportType exportType,
            List<string> fileNames, double fps, bool overwrite, bool isTimestamps)
        {
            Channels = channels;
            WithoutDeviceTime = withoutDeviceTime;
            From = from;
            To = to;
            ExportType = exportType;
            FileNames = fileNames;
            Fps = fps;
            Overwrite = overwrite;
            IsTimestamps = isTimestamps;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public List<ChannelExportInfo> Channels { get; private set; }
        public bool WithoutDeviceTime { get; private set; }
        public DateTime From { get; private set; }
        public DateTime To { get; private set; }
        public ExportType ExportType { get; private set; }
        public List<string> FileNames { get; private set; }
        /// <summary>The frame rate of the file when the frames' own times are not kept.</summary>
        public double Fps { get; private set; }
        /// <summary>An existing file is replaced; else it is a file creation error.</summary>
        public bool Overwrite { get; private set; }
        /// <summary>The frames keep the intervals of their times (else they follow at Fps).</summary>
        public bool IsTimestamps { get; private set; }
    }

    /// <summary>Where an export reads the archive from, on behalf of its user.</summary>
    public abstract class ExportUserContext
    {
        /// <summary>The channel's frames of the interval in time order (its sound too when asked); empty when it has none.</summary>
        public abstract IEnumerable<FrameRef> ReadFrames(ChannelExportInfo channel, DateTime from, DateTime to);
    }

    /// <summary>An export running in the background.</summary>
    public interface IArchiveExportChannel : IDisposable
    {
        /// <summary>Starts the export; the session's callbacks tell how it went.</summary>
        void ExportRequestAsync(ExportArchiveRequest request);
    }
}
