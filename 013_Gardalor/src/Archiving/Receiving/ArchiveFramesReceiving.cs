using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>How to read a channel's archive: from which frames, in which direction, at which speed.</summary>
    [Serializable]
    public class ArchiveFramesReceiverParams
    {
        public ArchiveFramesReceiverParams(Guid groupId, Guid channelId, FrameLink videoLink, FrameLink soundLink, Guid sessionId,
            bool isForward, double speed, bool canSkipFrames, bool forceOnlyI, bool forceOnlyIfromDb, bool oneVideoFrameOnly,
            SearchTypes searchType, bool disableOldArchive)
        {
            GroupId = groupId;
            ChannelId = channelId;
            VideoLink = videoLink;
            SoundLink = soundLink;
            SessionId = sessionId;
            IsForward = isForward;
            Speed = speed;
            CanSkipFrames = canSkipFrames;
            ForceOnlyI = forceOnlyI;
            ForceOnlyIfromDb = forceOnlyIfromDb;
            OneVideoFrameOnly = oneVideoFrameOnly;
            SearchType = searchType;
            DisableOldArchive = disableOldArchive;
        }

        /// <summary>The channels played together (one player) share it.</summary>
        public Guid GroupId { get; private set; }
        public Guid ChannelId { get; private set; }
        /// <summary>Where the video starts.</summary>
        public FrameLink VideoLink { get; private set; }
        /// <summary>Where the sound starts; null for video only.</summary>
        public FrameLink SoundLink { get; private set; }
        public Guid SessionId { get; private set; }
        public bool IsForward { get; private set; }
        /// <summary>1 is real time; 0 or less reads as fast as the frames are taken.</summary>
        public double Speed { get; private set; }
        public bool CanSkipFrames { get; private set; }
        /// <summary>Key frames only.</summary>
        public bool ForceOnlyI { get; private set; }
        public bool ForceOnlyIfromDb { get; private set; }
        public bool OneVideoFrameOnly { get; private set; }
        public SearchTypes SearchType { get; private set; }
        public bool DisableOldArchive { get; private set; }
    }

    /// <summary>A frame read from the archive, or the mark that the archive ends.</summary>
    public class ArchiveFrameData
    {
        public ArchiveFrameData(FrameRef frame, DateTime? enqOfArchive)
        {
            this.frame = frame;
            EnqOfArchive = enqOfArchive;
        }

        /// <summary>The frame; null on the end mark.</summary>
        public FrameRef frame;

        /// <summary>Set when the archive ends: the time of the last frame read.</summary>
        public DateTime? EnqOfArchive;
    }

    /// <summary>Takes the frames that archive receivers read.</summary>
    public interface IArchiveFramesDistributor
    {
        /// <summary>A frame of the channel, or its end mark; false when the distributor takes no more.</summary>
        bool Distribute(Guid channelId, ArchiveFrameData data);
    }

    /// <summary>Reads frames of a channel's archive into its distributor while it works.</summary>
    public interface IArchiveFramesReceiver : IDisposable
    {
        void Start();

        void Stop();

        bool IsWorking { get; }
    }

    /// <summary>The fragments of recorded archive of the channels.</summary>
    public interface IFragmentsReceiver
    {
        List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime, int maxObjectsNum, AuthInfo authInfo);
    }

    /// <summary>Makes the readers of a program's archive (the server's own, a file's, another server's).</summary>
    public interface IArchiveFramesReceiverFabric
    {
        IArchiveFramesReceiver GetFramesReceiver(ArchiveFramesReceiverParams receiverParams, IArchiveFramesDistributor framesDistributor,
            int maxBufferedVideoFrames, User user = null, string forceServerUrl = null);

        IFragmentsReceiver CreateFragmentsReceiver(AuthInfo authInfo);

        /// <summary>When the channel's archive now begins.</summary>
        DateTime GetArchiveActualStartTime(Guid channelId, AuthInfo authInfo);
    }

    /// <summary>The factory of the server's own archive (ArchiveFramesReceiverFactory).</summary>
    public interface IArchiveFramesReceiverFabricS : IArchiveFramesReceiverFabric
    {
    }
}
