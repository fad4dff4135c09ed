using System;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Базовый трекер
    /// </summary>
    public abstract class Tracker
    {
        /// <summary>
        /// Производит обработку кадра
        /// </summary>
        /// <param name="width">Ширина кадра</param>
        /// <param name="height">Высота кадра</param>
        /// <param name="offset">Сдвиг буфера <paramref name="bgr24bytes"/></param>
        /// <param name="stride">Шаг кадра буфера <paramref name="bgr24bytes"/></param>
        /// <param name="bgr24bytes">Буфер кадра в формате BGR24</param>
        /// <param name="timestamp">Таймстемп кадра <paramref name="bgr24bytes"/></param>
        /// <param name="detectedMap">Результат детектирования</param>
        public abstract void Process(int width, int height, int offset, int stride, byte[] bgr24bytes, DateTime timestamp, ref MotionMap detectedMap);
    }
}
