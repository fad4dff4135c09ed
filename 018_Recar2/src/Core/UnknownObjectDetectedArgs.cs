using System;
using System.Collections.Generic;
using System.Linq;
using Recar2.Algorithms;

namespace Recar2.Core
{
    /// <summary>
    /// Предоставляет данные для события <see cref="Kernel.UnknownObjectDetected"/>.
    /// </summary>
    public sealed class UnknownObjectDetectedArgs : EventArgs
    {
        /// <summary>
        /// Frames is kept as the given sequence, not copied, so every read of Frames, including
        /// ToString, enumerates the caller's sequence again.
        /// </summary>
        internal UnknownObjectDetectedArgs(
            IVideoChannel videoChannel, IEnumerable<FrameInfo> frames, DateTime start, DateTime end)
        {
            Frames = frames;
            Detected = start;
            Lost = end;
            Camera = videoChannel;
        }

        /// <summary>
        /// Возвращает канал видеокамеры, зафиксировавший неопознанный объект.
        /// </summary>
        public IVideoChannel Camera { get; }

        /// <summary>
        /// Возвращает последовательность кадров, содержащих неопознанный объект.
        /// </summary>
        public IEnumerable<FrameInfo> Frames { get; }

        /// <summary>
        /// Возвращает моментальное значение даты и времени, когда неопознанный объект был впервые замечен
        /// на видеокадрах.
        /// </summary>
        public DateTime Detected { get; }

        /// <summary>
        /// Возвращает моментальное значение даты и времени, когда неопознанный объект был последний раз
        /// замечен на видеокадрах.
        /// </summary>
        public DateTime Lost { get; }

        /// <summary>
        /// Возвращает строку, которая описывает данные <see cref="UnknownObjectDetectedArgs"/>
        /// </summary>
        /// <returns>Строка, которая описывает данные <see cref="UnknownObjectDetectedArgs"/></returns>
        public override string ToString()
        {
            // Count() walks the whole Frames sequence on each call. Detected and Lost are
            // formatted with the current culture's default date format.
            return
                $"cam:{Camera}, {Frames.Count()} frames, [{Detected} - {Lost}]";
        }
    }
}
