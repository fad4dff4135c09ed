using System;


namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Типы потоков данных канала.
    /// </summary>
    [Flags]
    public enum ChannelStreamTypes : ulong
    {
        /// <summary>
        /// Основной видеопоток (медленный, с максимальными параметрами).
        /// </summary>
        MainVideo = 0x0000000000000001,
        /// <summary>
        /// Альтернативный видеопоток (быстрый, с уменьшенными параметрами).
        /// </summary>
        AlternativeVideo = 0x0000000000000002,
        /// <summary>
        /// Основной аудиопоток.
        /// </summary>
        MainSound = 0x0000000000000004,
        /// <summary>
        /// Альтернативный аудиопоток.
        /// </summary>
        AlternativeSound = 0x0000000000000008,
        /// <summary>
        /// Вывод на динамик (можно только посылать аудиокадры).
        /// </summary>
        OutputSound = 0x0000000000000010,
        /// <summary>
        /// Датчик видеодвижения.
        /// </summary>
        MotionDetection = 0x0000000000000020,
        /// <summary>
        /// Digital inputs and outputs stream; each value is its own bit, so several streams can be
        /// combined in one mask.
        /// </summary>
        IO = 0x0000000000000040,
    }

}
