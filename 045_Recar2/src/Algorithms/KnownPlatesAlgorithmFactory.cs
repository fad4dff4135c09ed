using System;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.AppServices;

namespace Recar2.Algorithms
{
    /// <summary>
    /// Factory for <see cref="KnownPlatesAlgorithm"/>.
    /// </summary>
    public class KnownPlatesAlgorithmFactory
    {
        /// <summary>
        /// Constructs a factory for <see cref="KnownPlatesAlgorithm"/> 
        /// using the algorithm parameters provider and known plates list provider.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="parametersProvider"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="knownPlatesListProvider"/> is null.</exception>
        public KnownPlatesAlgorithmFactory(IParametersProvider<KnownPlatesAlgorithmParameters> parametersProvider, IKnownPlatesListProvider knownPlatesListProvider)
        {
            Verify.Argument.IsNotNull(parametersProvider, nameof(parametersProvider));
            // Unlike the algorithm's constructor, the factory requires a list provider, so every
            // algorithm it creates has one.
            Verify.Argument.IsNotNull(knownPlatesListProvider, nameof(knownPlatesListProvider));
            ParametersProvider = parametersProvider;
            KnownPlatesListProvider = knownPlatesListProvider;
        }

        /// <summary>
        /// Gets the parameters provider.
        /// </summary>
        public IParametersProvider<KnownPlatesAlgorithmParameters> ParametersProvider { get; }

        /// <summary>
        /// The source of known plates.
        /// </summary>
        public IKnownPlatesListProvider KnownPlatesListProvider { get; }

        /// <summary>
        /// Creates a new instance of known plates algorithm using parameters 
        /// from <see cref="ParametersProvider"/> and <see cref="KnownPlatesListProvider"/>.
        /// </summary>
        public KnownPlatesAlgorithm CreateAlgorithm()
        {
            // Each call makes a new instance, but all instances share the same two provider
            // references, which are passed on rather than copied.
            return new KnownPlatesAlgorithm(ParametersProvider, KnownPlatesListProvider);
        }
    }
}
