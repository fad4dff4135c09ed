using System;

namespace Gardalor.Config
{
    /// <summary>
    /// When a replication server copies the archives: one start time and longest duration for every day (StartTime,
    /// MaxDurationInHoursD), or one of each per day of the week (StartTime1 … StartTime7 with MaxDurationInHoursD1 …
    /// MaxDurationInHoursD7, Monday first).
    /// </summary>
    [Serializable]
    public class ReplicationSheduler
    {
        /// <summary>Whether the server copies the archives by this schedule.</summary>
        public bool IsActive { get; set; }

        public DateTime StartTime { get; set; }
        public double MaxDurationInHoursD { get; set; }

        public DateTime StartTime1 { get; set; }
        public double MaxDurationInHoursD1 { get; set; }
        public DateTime StartTime2 { get; set; }
        public double MaxDurationInHoursD2 { get; set; }
        public DateTime StartTime3 { get; set; }
        public double MaxDurationInHoursD3 { get; set; }
        public DateTime StartTime4 { get; set; }
        public double MaxDurationInHoursD4 { get; set; }
        public DateTime StartTime5 { get; set; }
        public double MaxDurationInHoursD5 { get; set; }
        public DateTime StartTime6 { get; set; }
        public double MaxDurationInHoursD6 { get; set; }
        public DateTime StartTime7 { get; set; }
        public double MaxDurationInHoursD7 { get; set; }

        /// <summary>A copy that the editor changes without touching the configuration's schedule.</summary>
        public ReplicationSheduler DeepClone()
        {
            return (ReplicationSheduler)MemberwiseClone();
        }
    }

    public partial class SecServer
    {
        /// <summary>When the server (a replication server) copies the archives; null until it is set.</summary>
        public ReplicationSheduler ReplicationSheduler { get; set; }
    }

    public partial class CommonConfig
    {
        /// <summary>The replication schedule of the server (a new, empty one when it has none).</summary>
        public ReplicationSheduler GetReplicationSheduler(Guid serverId)
        {
            return GetServer(serverId).ReplicationSheduler ?? new ReplicationSheduler();
        }
    }
}
