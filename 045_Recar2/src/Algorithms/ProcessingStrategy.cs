namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет стратегию работы алгоритма обработки.
    /// </summary>
    public sealed class ProcessingStrategy
    {
        /// <summary>
        ///   Возвращает или задает маштаб сжатия изображения.
        /// </summary>
        public ImageResizingStrategy ImageResizing { get; set; }

        /// <summary>
        ///   Позволяет указать на необхомость использовать шаги локализации СР.
        /// </summary>
        public LocalizationStrategy Localization { get; set; } = LocalizationStrategy.Lite;

        /// <inheritdoc />
        public override string ToString()
        {
            // ImageResizing stays at its default value unless it is set explicitly.
            return $"Localization: {Localization}, ImageResizing: {ImageResizing}";
        }

        /// <summary>
        ///   Возращает стратегию на обработку только базового шаблона (4 из 6 видов шаблонов).
        /// </summary>
        public static readonly ProcessingStrategy Base = new ProcessingStrategy {Localization = LocalizationStrategy.Base, };

        /// <summary>
        ///   Возращает стратегию до локализации номера.
        /// </summary>
        public static readonly ProcessingStrategy PreLocalization = new ProcessingStrategy {Localization = LocalizationStrategy.PreLocalization, };

        /// <summary>
        ///   Возвращает стратегию на полную обработку (все шаги и шаблоны).
        /// </summary>
        public static readonly ProcessingStrategy Lite = new ProcessingStrategy {Localization = LocalizationStrategy.Lite, };
    }
}
