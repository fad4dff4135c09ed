/*
 * Produces decision phases by wrapping each phase from the base factory in a DecisionAlgAdapter.
 * The adapter also receives the parameters provider and the model provider, plus the flag for
 * denormalizing to Cyrillic that this factory gets at construction.
 */
using Dalledor.AppServices;
using Dalledor.Diagnostics;
using Dalledor.Imaging;
using Dalledor.Verify;
using Recar2.Algorithms;

namespace Recar2.Core
{
    internal sealed class CoreDecisionPhaseFactory : DecisionPhaseFactory
    {
        private readonly IModelProvider _modelProvider;

        private readonly bool _denormalizeToCyrillic;

        /// <summary>
        /// The frame dictionary and the known-plates algorithm are optional and go straight to the
        /// base factory; only the model provider is checked for null.
        /// </summary>
        public CoreDecisionPhaseFactory(
            IParametersProvider<DecisionAlgParameters> parametersProvider,
            IModelProvider modelProvider,
            bool denormalizeToCyrillic, Recar2.Algorithms.MemoryManagement.FramesDictionary framesDictionary = null, 
            KnownPlatesAlgorithm knownPlatesAlgorithm = null)
            : base(parametersProvider, framesDictionary, knownPlatesAlgorithm)
        {
            Argument.IsNotNull(modelProvider, nameof(modelProvider));

            _modelProvider = modelProvider;
            _denormalizeToCyrillic = denormalizeToCyrillic;
        }

        public override IDecisionPhase CreatePhase(string requester)
        {
            // приведение к типу иначе не даст встроить инструментарий диагностики
            return new DecisionAlgAdapter(base.CreatePhase(requester) as DecisionAlg,  ParametersProvider, _modelProvider, _denormalizeToCyrillic);
        }
    }
}
