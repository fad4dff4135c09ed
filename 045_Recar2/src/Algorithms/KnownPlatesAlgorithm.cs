using System;
using System.Linq;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.AppServices;
using Dalledor.Diagnostics.Logs;

namespace Recar2.Algorithms
{
    /// <summary>
    /// <para>The result of two plates similarity comparison.</para>
    /// You should not rely on <see cref="SimilarityValue"/> as comparison result if <see cref="IsSimilarity"/> field is true.
    /// This value can have any value of double type.
    /// </summary>
    public readonly struct SimilarityResult
    {
        /// <summary>
        /// Gets a value indicating the comparison result.
        /// </summary>
        public bool IsSimilarity { get; }

        /// <summary>
        /// Gets the value that is represents the similarity. Use this value <b>ONLY</b> for logging purposes.
        /// </summary>
        public double SimilarityValue { get; }

        /// <summary>
        /// Initializes a new instance of <see cref="SimilarityResult"/>
        /// </summary>
        public SimilarityResult(bool isSimilarity, double similarityValue = double.NaN)
        {
            IsSimilarity = isSimilarity;
            // NaN, the default, becomes 1.0 for a similar result and 0 otherwise. Any other value
            // is kept even if it disagrees with the flag: (true) gives 1.0, and (false, 0.42)
            // keeps 0.42.
            SimilarityValue = double.IsNaN(similarityValue) ? IsSimilarity ? 1.0 : 0 : similarityValue;
        }

        /// <inheritdoc cref="object.ToString"/>
        public override string ToString()
        {
            return $"IsSimilarity: {IsSimilarity}, value: {SimilarityValue}";
        }
    }

    /// <summary>
    /// Compares two plates by similarity and looks up the "known" plate for the given one.
    /// </summary>
    /// <seealso cref="KnownPlatesAlgorithmConfiguration"/>
    public sealed class KnownPlatesAlgorithm
    {
        private static readonly ILog Log = LogManager.GetLog(typeof(KnownPlatesAlgorithm));

        /// <summary>
        /// Initializes a new instance of <see cref="KnownPlatesAlgorithm"/>.
        /// </summary>
        /// <param name="parametersProvider">
        /// Algorithm configuration, specifies how <see cref="KnownPlatesAlgorithm"/> calculates similarities.
        /// </param>
        /// <param name="knownPlatesListProvider">
        /// A source of known plates.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="parametersProvider"/> is null.</exception>
        /// <remarks>Since version 2.55.49.1938 <paramref name="knownPlatesListProvider"/> can be null.</remarks>
        public KnownPlatesAlgorithm(IParametersProvider<KnownPlatesAlgorithmParameters> parametersProvider, IKnownPlatesListProvider knownPlatesListProvider = null)
        {
            // The list provider may be null; Lookup then always returns null.
            Verify.Argument.IsNotNull(parametersProvider, nameof(parametersProvider));
            ParametersProvider = parametersProvider;
            KnownPlatesListProvider = knownPlatesListProvider;
        }

        /// <summary>
        /// Gets the parameters provider for the algoritm.
        /// </summary>
        public IParametersProvider<KnownPlatesAlgorithmParameters> ParametersProvider { get; }

        private IKnownPlatesListProvider KnownPlatesListProvider { get; }

        /// <summary>
        /// Gets the similarity between the two plates
        /// </summary>
        /// <param name="plate1">The plate to use in the comparison</param>
        /// <param name="plate2">The second plate to use in the comparison</param>
        /// <returns>
        /// The comparison result represented by <see cref="SimilarityResult"/>.
        /// </returns>
        /// <remarks>
        /// This method compares the plates using the current configuration. The comparison stops when one of
        /// the plates is undefined.
        /// </remarks>
        /// <exception cref="ArgumentNullException"><paramref name="plate1"/> or <paramref name="plate2"/> is null.</exception>
        public SimilarityResult GetSimilarity(Plate plate1, Plate plate2)
        {
            Verify.Argument.IsNotNull(plate1, nameof(plate1));
            Verify.Argument.IsNotNull(plate2, nameof(plate2));

            // Parameters are read once, so a single comparison never mixes two configurations.
            var param = ParametersProvider.Parameters;

            if (plate1.IsUndefined || plate2.IsUndefined)
            {
                // Two undefined plates count as similar with value 1.0, and one undefined plate
                // gives not similar with value 0. The numbers themselves are not compared.
                return new SimilarityResult(plate1.IsUndefined && plate2.IsUndefined);
            }

            var sim = PlateComparer.CalcSimilarity(plate1.Number, plate2.Number, param.MaxShift, PlateComparer.NormalizeMode.Max);
            // A similarity equal to MinSimilarity passes here because the test is >=, whereas
            // Lookup requires strictly more.
            return new SimilarityResult(sim >= param.MinSimilarity, sim);
        }

        /// <summary>
        /// Determines if a plate is similar to another plate.
        /// </summary>
        public bool IsSimilarity(Plate plate1, Plate plate2)
        {
            return GetSimilarity(plate1, plate2).IsSimilarity;
        }

        /// <summary>
        /// Looks up a plate into the current list of known plates
        /// </summary>
        /// <param name="plate">the plate for lookup</param>
        /// <returns>
        /// if <paramref name="plate"/> satisfies the lookup criteria <see cref="KnownPlate" />
        /// corresponding to <paramref name="plate"/> is returned. Otherwise returns <code>null</code>
        /// </returns>
        /// <remarks>
        /// <paramref name="plate"/> is compared with every plate in the <see cref="KnownPlatesListProvider">known plates collection</see>
        /// allowing shifts up to <see cref="KnownPlatesAlgorithmParameters.MaxShift"/>; the most similar known plate
        /// whose similarity exceeds <see cref="KnownPlatesAlgorithmParameters.MinSimilarity"/> is returned.
        /// </remarks>
        public KnownPlate Lookup(string plate)
        {
            // With no provider, no list or an empty list, null is returned before the parameters
            // are read.
            if (KnownPlatesListProvider?.KnownPlates == null || !KnownPlatesListProvider.KnownPlates.Any())
            {
                return null;
            }
            var param = ParametersProvider.Parameters;
            // Starting from the threshold means only strictly greater scores are picked. With
            // MinSimilarity 0.8 and scores 0.8, 0.85 and 0.9, the 0.9 plate wins. On a tie the
            // earlier plate is kept.
            var bestSimilarity = param.MinSimilarity;
            KnownPlate bestSimilarityPlate = null;

            foreach (var knownPlate in KnownPlatesListProvider.KnownPlates)
            {
                var sim = PlateComparer.CalcSimilarity(plate, knownPlate.Plate, param.MaxShift, PlateComparer.NormalizeMode.Second);
                if (sim > bestSimilarity)
                {
                    bestSimilarity = sim;
                    bestSimilarityPlate = knownPlate;
                    // If values are almost equal we should break the loop.
                    if (DoubleExtensions.AlmostEqual(sim, 1.0))
                    {
                        // Once a score is near 1.0 the scan stops and later plates are not
                        // checked, so the first near-perfect match wins.
                        break;
                    }
                }
            }

            if (bestSimilarityPlate == null)
            {
                // No known plate scored above MinSimilarity.
                return null;
            }

            // An exact string match is logged as found; anything else is logged as a replacement.
            Log.Debug(plate.Equals(bestSimilarityPlate.Plate)
                ? $"Found '{plate}' in known plates (similarity: {bestSimilarity:0.00})."
                : $"Replaced '{plate}' with '{bestSimilarityPlate.Plate}' using known plates (similarity: {bestSimilarity:0.00} > {param.MinSimilarity:0.00}).");

            return bestSimilarityPlate;
        }
    }
}
