namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Enumeration that specifies the bit order.
    /// </summary>
    public enum GBitOrder : int
    {
        /// <summary>
        /// Values are explicit, so they keep their numbers if the order changes.
        /// </summary>
        LittleEndian = 0,
        BigEndian = 1,
    }
}
