using System.Threading;
using Dalledor.IPL.Primitives;
using Dalledor.Primitives;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет контекст обработки.
    /// </summary>
    public class ProcessingContext
    {
        /// <summary>
        ///   Инициализирует новый экземпляр класса <see cref="ProcessingContext" />.
        /// </summary>
        public ProcessingContext(string? requester, ProcessingStrategy strategy, CancellationToken cancellationToken)
        {
            // Requester may be null when no request information is passed.
            Requester = requester;
            Strategy = strategy;
            CancellationToken = cancellationToken;
        }

        /// <summary>
        ///   Возвращает или задает информацию о запросе для PDK.
        /// </summary>
        public string? Requester { get; }

        /// <summary>
        ///   Возвращает или задает стратегию обработки.
        /// </summary>
        public ProcessingStrategy Strategy { get; }

        /// <summary>
        ///   Возвращает или задает обработанные данные изображения ТС.
        /// </summary>
        public IntermediateAlgorithmData IntermediateData { get; set; }

        /// <summary>
        ///   Возвращает или задает минимально возможный размер номера.
        /// </summary>
        public Size MinPlateSize { get; set; }

        /// <summary>
        ///   Возвращает или задает максимально возможный размер номера.
        /// </summary>
        public Size MaxPlateSize { get; set; }

        /// <summary>
        ///   Возвращает или задает токен для отмены операции.
        /// </summary>
        public CancellationToken CancellationToken { get; }
    }
}
