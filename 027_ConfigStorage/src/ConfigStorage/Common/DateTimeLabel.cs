using System;

namespace ConfigStorage.Common
{
    /// <summary>When the storage's configuration last changed (UTC).</summary>
    [Serializable]
    public class DateTimeLabel
    {
        public DateTimeLabel(DateTime dateTimeUtc)
        {
            DateTimeUtc = dateTimeUtc;
        }

        public DateTime DateTimeUtc { get; private set; }
    }
}
