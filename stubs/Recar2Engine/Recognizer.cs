using System;
using System.Collections.Generic;
using System.Linq;
using Dalledor.IPL.Primitives;

// Stand-in for the native plate recognizer of the Recar2 engine (outside code, not rebuilt), compiled into the Recar2
// assembly: the recognition phase of the composite algorithm.
namespace Recar2.Algorithms
{
    /// <summary>
    /// Plate localization and reading. Stand-in for the native recognizer of the engine: it reads only with the plate
    /// models that the dongle's decoder opened, and the repository holds none, so with no model loaded it finds no
    /// plate variant on any frame.
    /// </summary>
    public sealed class RecogStencilAlg : IRecognitionPhase
    {
        private readonly IModelProvider _models;

        public RecogStencilAlg(IModelProvider models)
        {
            _models = models ?? throw new ArgumentNullException(nameof(models));
        }

        public IReadOnlyCollection<PlateVariant> Recognize(Matrix matrix, ProcessingContext context)
        {
            context?.CancellationToken.ThrowIfCancellationRequested();
            if (matrix == null || matrix.IsEmpty || !_models.PlateModels.Any(m => m.IsEnabled && m.Stencils.Any(s => s.Stencil != null)))
                return PlateVariant.NoVariants;
            // A loaded model carries its own reader; none exists here.
            return PlateVariant.NoVariants;
        }
    }
}
