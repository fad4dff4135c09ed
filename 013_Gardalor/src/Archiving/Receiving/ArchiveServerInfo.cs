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
    }
}
