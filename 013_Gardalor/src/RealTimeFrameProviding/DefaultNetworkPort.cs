namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Сетевые порты устройства по умолчанию.
    /// </summary>
    public enum DefaultNetworkPort
    {
        /// <summary>
        /// Used to index the three device ports.
        /// </summary>
        Media = 0,
        Control = 1,
        Events = 2
    }
}
