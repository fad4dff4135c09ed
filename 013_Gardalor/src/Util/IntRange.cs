using System;

namespace Gardalor.Util
{
    /// <summary>
    /// An inclusive range of integers that a device reports for a setting (frame rate, GOV length).
    /// </summary>
    [Serializable]
    public class IntRange
    {
        public int Min;
        public int Max;
    }
}
