using System.Linq;
using Dalledor;
using Dalledor.Verify;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет расширения для сравнения структур <see cref="VariantEstimate" />.
    /// </summary>
    public static class VariantEstimateCompareExtensions
    {
        /// <summary>
        ///   Возвращает истину, если текущий экземпляр оценки лучше, чем оценка, переданная в данный метод.
        /// </summary>
        /// <param name="estimate">Оценка.</param>
        /// <param name="anotherEstimate">Другая оценка для сравнения.</param>
        /// <returns>Истина, если текущий экземпляр оценки лучше, чем оценка, переданная в данный метод.</returns>
        public static bool IsBetterThan(this VariantEstimate estimate, VariantEstimate anotherEstimate)
        {
            Argument.IsNotNull(estimate, nameof(estimate));
            Argument.IsNotNull(anotherEstimate, nameof(anotherEstimate));

            // The weight scales confidence. For example, 0.9 at weight 0.5 (0.45) loses to 0.6 at
            // weight 1 (0.6). Ties are not "better".
            return estimate.Confidence * estimate.StencilWeight > anotherEstimate.Confidence * anotherEstimate.StencilWeight;
        }

        /// <summary>
        ///   Возвращает истину, если текущий вариант лучше, чем вариант, переданный в данный метод.
        /// </summary>
        /// <param name="variant">Вариант.</param>
        /// <param name="anotherVariant">Другой вариант для сравнения.</param>
        /// <returns>Истина, если текущий вариант лучше, чем вариант, переданный в данный метод.</returns>
        public static bool IsBetterThan(this SRVariant variant, SRVariant anotherVariant)
        {
            Argument.IsNotNull(variant, nameof(variant));
            Argument.IsNotNull(anotherVariant, nameof(anotherVariant));

            // More recognised symbols always wins; the estimate decides only between equal counts.
            int recognized = variant.Symbols.Count(s => s.IsRecognized), anotherRecognized = anotherVariant.Symbols.Count(s => s.IsRecognized);
            return recognized > anotherRecognized || recognized == anotherRecognized && IsBetterThan(variant.Estimate, anotherVariant.Estimate);
        }
    }
}
