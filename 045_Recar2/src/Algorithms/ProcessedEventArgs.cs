using System;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет параметры, передаваемые в события об обработке номера транспортного средства.
    /// </summary>
    public sealed class ProcessedEventArgs : EventArgs
    {
        /// <summary>
        ///   Инициализирует экземпляр класса <see cref="ProcessedEventArgs" />.
        /// </summary>
        /// <param name="result">Результат детектирования.</param>
        /// <param name="level">Процент обработанных данных.</param>
        public ProcessedEventArgs(DetectionResult result, double level)
        {
            Result = result;
            Level = level;
        }

        /// <summary>
        ///   Возвращает результат детектирования.
        /// </summary>
        public DetectionResult Result { get; }

        /// <summary>
        ///   Возвращает уровень обработанных данных.
        /// </summary>
        public double Level { get; }
    }
}
