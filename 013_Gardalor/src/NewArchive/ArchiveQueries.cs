using System;

namespace Gardalor.NewArchive
{
    /// <summary>How a read position of the archive is looked up.</summary>
    public enum SearchTypes
    {
        /// <summary>No lookup: reading starts at the first frame at or after the time.</summary>
        None = 0,
        /// <summary>The frame nearest the time is looked up over the whole archive, the key frame before it first.</summary>
        FULL = 1
    }

    /// <summary>The media of a channel that an archive keeps.</summary>
    public enum MediaTypes
    {
        Main = 0,
        Sound = 1
    }

    /// <summary>A stretch of archive recorded without a break.</summary>
    [Serializable]
    public class RecordFragment
    {
        public RecordFragment(DateTime fromTimeUtc, DateTime toTimeUtc)
        {
            FromTimeUtc = fromTimeUtc;
            ToTimeUtc = toTimeUtc;
        }

        public DateTime FromTimeUtc { get; private set; }

        public DateTime ToTimeUtc { get; private set; }
    }
}
