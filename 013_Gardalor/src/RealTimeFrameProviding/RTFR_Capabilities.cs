namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// SupportedStreamTypes is a flag mask of the streams the device can provide.
    /// </summary>
    public struct RTFR_Capabilities
    {
        public ChannelStreamTypes SupportedStreamTypes;

        /// <summary>
        /// Массив поддерживаемых дополнительных параметров коммуникации.
        /// </summary>
        public DeviceParameters[] SupportedExtraParameters;

        /// <summary>
        /// Массив поддерживаемых параметров камеры.
        /// </summary>
        public DeviceParameters[] SupportedDeviceParameters;
    }
}
