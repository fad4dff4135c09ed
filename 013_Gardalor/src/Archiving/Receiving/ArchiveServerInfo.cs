using System;

namespace Gardalor.Archiving
{
    /// <summary>What a server's archive holds: the time of its first and last frames, and the server.</summary>
    [Serializable]
    public class ArchiveServerInfo
    {
        public DateTime? MinArchiveTime { get; set; }

        public DateTime? MaxArchiveTime { get; set; }

        public string ServerName { get; set; }

        /// <summary>The times of the first and last frames of each channel of the archive.</summary>
        public System.Collections.Generic.List<ArchiveChannelTimeInfo> ChannelsInfo { get; set; } = new System.Collections.Generic.List<ArchiveChannelTimeInfo>();
    }

    /// <summary>The time of the first and last frames of a channel in a server's archive.</summary>
    [Serializable]
    public class ArchiveChannelTimeInfo
    {
        public Guid ChannelId { get; set; }

        public DateTime? FirstFrameTime { get; set; }

        public DateTime? LastFrameTime { get; set; }
    }
}
