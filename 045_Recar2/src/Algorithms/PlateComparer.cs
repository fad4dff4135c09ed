using System;
using System.Linq;
using System.Reflection;
using Dalledor;
using Dalledor.Verify;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет класс для сравнения номеров по матрице схожести.
    /// </summary>
    public static class PlateComparer
    {
        /// <summary>
        ///   Представляет перечисление указывающее модификатор нормализации
        /// </summary>
        public enum NormalizeMode
        {
            /// <summary>
            /// Выбор максимизирующей длины входного слова
            /// </summary>
            Max = 0,

            /// <summary>
            /// Выбор длины первого входного слова
            /// </summary>
            First = 1,

            /// <summary>
            /// Выбор длины второго входного слова
            /// </summary>
            Second = 2,
        }

        /// <summary>
        /// Loaded once per process. If the resource is missing this is null, and comparing unequal
        /// characters without an explicit table then throws.
        /// </summary>
        private static ICharSimilarityTable DefaultSymbolSimilarityTable { get; } =
            CharSimilarityTable.LoadFromAssemblyResource(
                typeof(PlateComparer).Assembly, "Recar2.Algorithms.Resources.SimilarityDictionary.cfg");

        /// <summary>
        ///   Вычисляет схожесть двух номеров.
        /// </summary>
        /// <param name="plate1">Первый номер.</param>
        /// <param name="plate2">Второй номер.</param>
        /// <param name="maxShift">На какое максимальное кол-во позиций разрешается смещать буквы/цифры.</param>
        /// <param name="normalizeMode">Мод нормализации</param>
        /// <returns>Уровень схожести - от 0 до 1 (0 - номера вообще не схожи, 1 - полное совпадение).</returns>
        public static double CalcSimilarity(
            string plate1, string plate2, int maxShift, NormalizeMode normalizeMode = default,
            ICharSimilarityTable charSimilarityTable = null)
        {
            Argument.IsNeitherNullNorEmpty(plate1, nameof(plate1));
            Argument.IsNeitherNullNorEmpty(plate2, nameof(plate2));

            // Shift 0 is always computed, so maxShift = 0 compares characters position by position
            // only.
            var dist = ComputePlatesSimilarity(plate1, plate2, 0, charSimilarityTable ?? DefaultSymbolSimilarityTable);
            for(int i = 1; i <= maxShift; ++i)
            {
                dist = Math.Max(dist, ComputePlatesSimilarity(plate1, plate2, i, charSimilarityTable ?? DefaultSymbolSimilarityTable));
                // Both directions are tried so either plate can be the one shifted left.
                dist = Math.Max(dist, ComputePlatesSimilarity(plate2, plate1, i, charSimilarityTable ?? DefaultSymbolSimilarityTable));
            }

            // Default is Max. Any value other than Max or First divides by the second plate's
            // length.
            var maxLenStr = normalizeMode switch
            {
                NormalizeMode.Max => Math.Max(plate1.Length, plate2.Length),
                NormalizeMode.First => plate1.Length,
                _ => plate2.Length
            };

            // Compare "A123" with "A12": Max divides 3 by 4 for 0.75, while Second divides 3 by 3
            // for 1.0. Only Max keeps the result at or below 1.
            return dist / maxLenStr;
        }

        private static double ComputePlatesSimilarity(
            string plate1, string plate2, int shift, ICharSimilarityTable charSimilarityTable)
        {
            var distance = 0.0;
            // A shift longer than plate1 makes count negative, so the loop does not run and the
            // result is 0.
            var count = Math.Min(plate1.Length - shift, plate2.Length);
            for(var i = 0; i < count; i++)
            {
                var fChar = plate1[i + shift];
                var lChar = plate2[i];

                // Identical characters score 1, so self-matches do not need entries in the table.
                if(fChar == lChar)
                    distance++;
                else
                    distance += charSimilarityTable[fChar, lChar];
            }

            return distance;
        }
    }
}
