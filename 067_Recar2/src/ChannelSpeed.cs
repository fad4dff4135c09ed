namespace Recar2
{
    /// <summary>
    /// Derived from licence constraints in BaseCore.
    /// </summary>
    public enum ChannelSpeed
    {
        /// <summary>
        /// Медленная - не более 10-ти кадров в секунду.
        /// </summary>
        Slow,
        /// <summary>
        /// Без ограничений.
        /// </summary>
        Fast
    }
}
