using System.Globalization;
using Dalledor;
using Dalledor.Verify;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет оценку степени уверенности в том, что распознанный вариант обладает определенными свойствами,
    ///   такими как, "вероятность того, что номер настоящий", "вероятность того, что выделенный номер правильный", и.т.п.
    /// </summary>
    public sealed class VariantEstimate
    {
        /// <summary>
        ///   Инициализирует новый экземпляр структуры <see cref="VariantEstimate" />.
        /// </summary>
        /// <param name="confidence">Непосредственно доля уверенности.</param>
        /// <param name="stencilWeight">"Весовой коэффициент" оценки.</param>
        public VariantEstimate(double confidence = default, double stencilWeight = default)
        {
            // Both values must lie within 0..1; the defaults of 0 pass.
            Argument.IsInRange(0.0, confidence, 1.0, nameof(confidence));
            Argument.IsInRange(0.0, stencilWeight, 1.0, nameof(stencilWeight));

            Confidence = confidence;
            StencilWeight = stencilWeight;
        }

        private static VariantEstimate GetMinEstimate()
        {
            // The shared Min is read-only, so any setter on it throws and callers cannot alter the
            // common minimum.
            var estimate = new VariantEstimate(0, 0);
            estimate.MakeReadOnly();
            return estimate;
        }

        /// <summary>
        ///   Возвращает минимальную оценку.
        /// </summary>
        public static readonly VariantEstimate Min = GetMinEstimate();

        /// <summary>
        ///   Возвращает долю уверенности.
        /// </summary>
        public double Confidence { get; }

        /// <summary>
        ///   Возвращает "весовой коэффициент" оценки.
        /// </summary>
        public double StencilWeight { get; }

        /// <summary>
        ///   Возвращает количество совпадающих символов номера и эталонного образца.
        /// </summary>
        public int MatchingSymbolsCount
        {
            get => _matchingSymbolsCount;
            set
            {
                Argument.IsNotNegative(value, nameof(value));
                State.IsFalse(IsReadOnly, "This instance is read-only.");
                _matchingSymbolsCount = value;
            }
        }

        /// <summary>
        ///   Возвращает количество идентифицированных символов.
        /// </summary>
        public int IntersectSymbolsCount
        {
            get => _intersectSymbolsCount;
            set
            {
                Argument.IsNotNegative(value, nameof(value));
                State.IsFalse(IsReadOnly, "This instance is read-only.");
                _intersectSymbolsCount = value;
            }
        }

        /// <summary>
        ///   Возвращает сумму вероятностей измерения уверенности по всем символам вариативного изображения.
        /// </summary>
        public double ProdSymbolsCoords
        {
            get => _prodSymbolsCoords;
            set
            {
                Argument.IsInRange(0, value, 1, nameof(value));
                State.IsFalse(IsReadOnly, "This instance is read-only.");
                _prodSymbolsCoords = value;
            }
        }

        /// <summary>
        ///   Возвращает среднее вероятностей измерения уверенности по всем символам.
        /// </summary>
        public double MeanSymbolsCoords
        {
            get => _meanSymbolsCoords;
            set
            {
                Argument.IsInRange(0, value, 1, nameof(value));
                State.IsFalse(IsReadOnly, "This instance is read-only.");
                _meanSymbolsCoords = value;
            }
        }

        /// <summary>
        ///   Возвращает расстояние между центрами надписи.
        /// </summary>
        public double SymbolCenterDist
        {
            get => _symbolCenterDist;
            set
            {
                // Unlike the other setters, there is no range check here; only the read-only state
                // is enforced.
                State.IsFalse(IsReadOnly, "This instance is read-only.");
                _symbolCenterDist = value;
            }
        }

        /// <summary>
        ///   Возвращает признак того, что экземпляр является неизменяемым.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        /// <summary>
        ///   Делает экземпляр неизменяемым.
        /// </summary>
        public void MakeReadOnly() => IsReadOnly = true;

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.0000} [{1:0.0000}, {2:0.0000}]", Confidence,
                ProdSymbolsCoords, MeanSymbolsCoords);
        }

        private int _matchingSymbolsCount;
        private int _intersectSymbolsCount;
        private double _prodSymbolsCoords;
        private double _meanSymbolsCoords;
        private double _symbolCenterDist;
    }
}
