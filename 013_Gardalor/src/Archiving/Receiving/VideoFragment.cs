using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>A point of a channel's archive: the channel, the time and, when known, the frame.</summary>
    [Serializable]
    public class FrameLink
    {
        public Guid srcId;
        public DateTime timestmp;
        public FrameId? frameId;

        public FrameLink(Guid srcId, DateTime timestmp, FrameId? frameId)
        {
            this.srcId = srcId;
            this.timestmp = timestmp;
            this.frameId = frameId;
        }
    }

    public enum FragmentTypes
    {
        /// <summary>A stretch of recorded archive.</summary>
        Normal = 0
    }

    /// <summary>A stretch of a channel's archive, from one frame link to another.</summary>
    [Serializable]
    public class VideoFragment
    {
        public Guid id;
        public FrameLink begLink;
        public FrameLink endLink;
        public FragmentTypes fragmentType;

        public VideoFragment(Guid id, FrameLink begLink, FrameLink endLink, FragmentTypes fragmentType = FragmentTypes.Normal)
        {
            this.id = id;
            this.begLink = begLink;
            this.endLink = endLink;
            this.fragmentType = fragmentType;
        }
    }
}
