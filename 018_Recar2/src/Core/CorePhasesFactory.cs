using Dalledor.IPL.Primitives;
using Dalledor.Verify;
using Recar2.Algorithms;
using Recar2.Algorithms.MemoryManagement;
using KnownPlatesAlgorithm = Recar2.Algorithms.KnownPlatesAlgorithm;

namespace Recar2.Core
{
	/// <summary>
	/// Фабрика фаз
	/// </summary>
	internal sealed class CorePhasesFactory : PPAPhasesFactory
	{
		private readonly bool _denormalizeToCyrillic;

		/// <inheritdoc />
		public new CompositeConfiguration Configuration => base.Configuration;

		/// <inheritdoc />
		/// <param name="configuration">Конфигурация последовательности фаз</param>
		/// <param name="denormalizeToCyrillic">
		/// Признак, указывающий, требуется ли денормализацпция результатов, распознанных с использованием кириллических моделей</param>
		/// <param name="modelProvider">Провайдер моделей</param>
		/// <param name="stencilWeightsProvider">Провайдер весовых функций стран</param>
		/// <param name="knownPlatesAlgorithm">Стратегия поиска совпадений среди ранее распознанных номеров</param>
		public CorePhasesFactory(CompositeConfiguration configuration,
			bool denormalizeToCyrillic,
			IModelProvider modelProvider,
			IStencilWeightsProvider stencilWeightsProvider,
			KnownPlatesAlgorithm knownPlatesAlgorithm,
			FramesDictionary framesDictionary = null)
			: base(configuration, modelProvider, stencilWeightsProvider, framesDictionary, knownPlatesAlgorithm)
		{
			// The flag is kept so Clone and the decision-phase factory pass the same conversion
			// setting on.
			_denormalizeToCyrillic = denormalizeToCyrillic;
		}

		/// <summary>
		/// Создает новый экземпляр фабрики с новой конфигурацией
		/// </summary>
		/// <param name="configuration">Конфигурация последовательности фаз</param>
		/// <returns>Новый экземпляр фабрики</returns>
		public CorePhasesFactory Clone(CompositeConfiguration configuration)
		{
			// The clone shares the model provider, stencil weights, frames dictionary and
			// known-plates strategy; only the configuration changes.
			return new CorePhasesFactory(configuration,
				_denormalizeToCyrillic,
				ModelProvider,
				StencilWeightsProvider,
				KnownPlatesAlgorithm,
				FramesDictionary);
		}

		/// <inheritdoc />
		protected override IPhaseFactory<IDecisionPhase> CreateDecisionPhaseFactory()
		{
			// The decision phase is the only phase this factory overrides, and it does so to apply
			// Cyrillic conversion.
			return new CoreDecisionPhaseFactory(Configuration.DecisionPhaseConfiguration, ModelProvider, _denormalizeToCyrillic, FramesDictionary, KnownPlatesAlgorithm);
		}
	}
}
