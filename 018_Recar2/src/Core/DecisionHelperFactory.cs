/*
 * Creates DecisionHelper instances that share one configuration and one known-plates list
 * provider. Only the configuration is checked for null; the provider is passed on as given.
 */
using Recar2.Algorithms;
using Dalledor.Verify;

namespace Recar2.Core
{
    internal sealed class DecisionHelperFactory
    {
        private readonly DecisionHelperConfiguration _configuration;
        private readonly IKnownPlatesListProvider _knownPlatesListProvider;

        public DecisionHelperFactory(DecisionHelperConfiguration configuration, IKnownPlatesListProvider knownPlatesListProvider)
        {
            Argument.IsNotNull(configuration, nameof(configuration));

            _configuration = configuration;
            _knownPlatesListProvider = knownPlatesListProvider;
        }

        public DecisionHelper Create()
        {
            return new DecisionHelper(_configuration, _knownPlatesListProvider);
        }
    }
}
