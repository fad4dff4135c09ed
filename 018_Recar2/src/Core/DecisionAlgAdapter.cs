using System.Linq;
using System.Collections.Generic;
using Recar2.Algorithms;
using Dalledor.AppServices;
using Dalledor.Verify;
using Dalledor.IPL.Primitives;

namespace Recar2.Core
{
	/// <summary>
	/// Обертка с поддержкой конвертации номеров
	/// </summary>
	internal class DecisionAlgAdapter : IDecisionPhase
	{
		private readonly PlateDenormalizer _plateDenormalizer;

		/// <summary>
		/// Алгоритм
		/// </summary>
		/// <remarks>Тут пока все алгоритмы, пришлось сделать пока публичным, хотя предполагал,
		/// что будет достаточно IDecisionPhase</remarks>
		public DecisionAlg Algorithm { get; }

		public IParametersProvider<DecisionAlgParameters> ParametersProvider { get; }

		/// <summary>
		/// Создает адаптер алгоритма
		/// </summary>
		/// <param name="algorithm">Исходный алгоритм</param>
		/// <param name="parametersProvider">Провайдер параметров фазы</param>
		/// <param name="modelProvider">Провайдер моделей для денормализации</param>
		/// <param name="denormalizeToCyrillic"><c>true</c>, если нужна денормализация; иначе <c>false</c></param>
		public DecisionAlgAdapter(DecisionAlg algorithm, IParametersProvider<DecisionAlgParameters> parametersProvider, IModelProvider modelProvider, bool denormalizeToCyrillic)
		{
			Argument.IsNotNull(algorithm, nameof(algorithm));
			Argument.IsNotNull(parametersProvider, nameof(parametersProvider));

			Algorithm = algorithm;
			ParametersProvider = parametersProvider;
			// The denormalizer exists only when conversion is requested; a null denormalizer means
			// results pass through unchanged.
			_plateDenormalizer = denormalizeToCyrillic ? new PlateDenormalizer(modelProvider) : null;
		}

		/// <inheritdoc />
		public IReadOnlyCollection<Decision> Process(Matrix matrix,
			IReadOnlyCollection<PlateVariant> variants,
			IntermediateAlgorithmData intermediateData = null)
		{
			if (_plateDenormalizer == null)
			{
				// Without conversion, the algorithm's collection is returned as is, with no copy.
				return Algorithm.Process(matrix, variants, intermediateData);
			}
			// With conversion, the results are copied to an array and each decision is cloned with
			// a converted plate.
			return Algorithm.Process(matrix, variants, intermediateData).Select(Denormalize).ToArray();
		}

		/// <inheritdoc />
		public IReadOnlyCollection<Decision> ProcessFrame(IFrameInfo frame)
		{
			if (_plateDenormalizer == null)
			{
				return Algorithm.ProcessFrame(frame);
			}
			return Algorithm.ProcessFrame(frame).Select(Denormalize).ToArray();
		}

		/// <inheritdoc />
		public void ClearBuffer()
		{
			Algorithm.ClearBuffer();
		}

		#region private: Utilities

		/// <summary>
		/// Call this only when _plateDenormalizer is non-null, which Process and ProcessFrame check
		/// first.
		/// </summary>
		private Decision Denormalize(Decision decision)
		{
			Plate converted = _plateDenormalizer.ConvertToCyrillic(decision.Plate);
			return decision.Clone(converted);
		}
		#endregion
	}
}
