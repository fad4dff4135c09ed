/*
 * Inputs for FrameIntervalsHelper: the channel, user and stream to query, plus the archive mode,
 * speed and direction that choose the interval kind and the scaling.
 */
namespace TalroRel.Utils
{
    using System;
    using Gardalor.Config;
    using Gardalor.IpDevices;

    internal class GetFrameIntervalParameters
    {
        public Guid ChannelId { get; set; }
        public User User { get; set; }
        public ChannelStreamTypes StreamType { get; set; }
        public bool IsArchiveMode { get; set; }
        public double ArchiveSpeed { get; set; }
        public bool ArchiveIsForward { get; set; }
    }
}
