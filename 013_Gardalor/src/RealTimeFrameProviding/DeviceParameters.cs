using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Enumeration that specifies the device parameters to modify.
    /// </summary>
    [Flags]
    public enum DeviceParameters : ulong
    {
        /// <summary>
        /// No parameters; All is the three bits together, 0x7.
        /// </summary>
        Null = 0,
        /// <summary>
        /// Определяет разрешение видеоизображения.
        /// </summary>
        Resolution = 0x0000000000000001,
        /// <summary>
        /// Определяет скорость кадров в секунду.
        /// </summary>
        FramesPerSecond = 0x0000000000000002,
        /// <summary>
        /// Определяет коэффициент сжатия.
        /// </summary>
        Compression = 0x0000000000000004,
        All = Resolution | FramesPerSecond | Compression
    }
}
