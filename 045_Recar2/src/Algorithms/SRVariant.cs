using System;
using System.Linq;
using Dalledor;
using Dalledor.Primitives;
using Dalledor.Verify;
using Point = Dalledor.Primitives.Point;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет вариант распознанного изображения.
    /// </summary>
    public sealed class SRVariant
    {
        /// <summary>
        ///   Инициализирует новый экземпляр класса <see cref="SRVariant" />.
        /// </summary>
        /// <param name="stencil">Эталонный образец из информации о котором после распознавания был сформирован распознанный шаблон.</param>
        /// <param name="zoneIndex">Индекс сработавшего шаблона локализации.</param>
        /// <param name="zone">Локализованная зона искомого символьного поля.</param>
        /// <param name="symbols">Массив распознанных символов.</param>
        /// <param name="estimate">Оценка данного варианта.</param>
        public SRVariant(PlateStencil stencil, int zoneIndex, Rectangle zone, Symbol[] symbols, VariantEstimate estimate)
        {
            Argument.IsNotNull(stencil, nameof(stencil));
            Argument.IsNotNull(estimate, nameof(estimate));
            Argument.IsNotNull(symbols, nameof(symbols));
            // The symbol count is checked only for defined stencils; an undefined one accepts any
            // count.
            Argument.IsTrue(!stencil.IsDefined || stencil.SymbolCount == symbols.Length, nameof(symbols),
                "Количество символов в шаблоне и номере не совпадает.");

            Stencil = stencil;
            LocalizationZoneNum = zoneIndex;
            LocalizationZone = zone;
            Symbols = symbols;
            Estimate = estimate;
            // Empty symbol bounds are replaced by the next symbol's bounds instead of being
            // unioned, so a leading empty does not pull in the origin.
            SymbolsRect = symbols.Aggregate(Rectangle.Empty, (current, symbol) => current.IsEmpty ? symbol.Bounds : Rectangle.Union(current, symbol.Bounds));
        }

        /// <summary>
        ///   Возвращает информацию об использованном шаблоне.
        /// </summary>
        public PlateStencil Stencil { get; }

        /// <summary>
        ///   Возвращает идентификатор модели использованного шаблона.
        /// </summary>
        public string ModelId => Stencil.ModelId;

        /// <summary>
        ///   Возвращает прямоугольник, ограничивающий символы.
        /// </summary>
        public Rectangle SymbolsRect { get; }

        /// <summary>
        ///   Возвращает оценку данного варианта.
        /// </summary>
        public VariantEstimate Estimate { get; }

        /// <summary>
        ///   Возвращает индекс сработавшего шаблона локализации.
        /// </summary>
        [Obsolete("Вроде не работает.")]
        public int LocalizationZoneNum { get; }

        /// <summary>
        ///   Возвращает локализованную зону искомого символьного поля.
        /// </summary>
        public Rectangle LocalizationZone { get; }

        /// <summary>
        ///   Возвращает массив распознанных символов.
        /// </summary>
        public Symbol[] Symbols { get; }

        /// <summary>
        ///   Возвращает количество нераспознанных символов.
        /// </summary>
        public int UnrecognizedSymbolCount => Symbols.Count(s => s.Order.HasValue && !s.IsRecognized);

        /// <summary>
        ///   Возвращает истину, если номер с точностью до символов соответствует шаблону номера.
        /// </summary>
        public bool IsMatchStencil() => Stencil.IsCorrectNumber(ToNumber());

        /// <summary>
        ///   Возвращает среднюю вероятность по всем символам без учета нераспознанных.
        /// </summary>
        public double GetAverageProbSymbolsWithoutUnrecog()
        {
            // This divides by the stencil's count, not the number of recognised symbols, so
            // unrecognised positions lower the average. An undefined stencil with zero symbols
            // returns 0.
            return Stencil.SymbolCount == 0 ? 0 : Symbols.Where(s => s.IsRecognized).Sum(s => s.Confidence) / Stencil.SymbolCount;
        }

        /// <summary>
        ///   Возвращает номер распознанного варианта.
        /// </summary>
        public string ToNumber() => Symbols.ToNumber();

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{ToNumber(),-10} ({Stencil}), [{Estimate}], {SymbolsRect}";
        }
    }
}
