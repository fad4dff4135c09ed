/*
 * Describes one plate stencil within a model. Its Id comes from its description, and its weight
 * starts at the description's default and may then be changed within 0 to 1. The stencil data is
 * attached later by internal code.
 */
#region Using Directives


using JetBrains.Annotations;

using Dalledor;
using Verify = Dalledor.Verify;

using Recar2.Models;
using Recar2.Algorithms;

#endregion

namespace Recar2.Core
{
    /// <summary>Параметры трафарета (типа номера).</summary>
    public sealed class StencilInfo
    {
        private double _weight;

        /// <summary>Идентификатор трафарета (типа номера).</summary>
        public string Id => Description.Id;

        /// <summary>Вес трафарета (типа номера).</summary>
        public double Weight
        {
            get => _weight;
            set
            {
                // Values outside 0 to 1 are rejected by Verify before the field changes, so the
                // old weight stays.
                Verify.Argument.IsInRange(0d, value, 1d, nameof(value));
                _weight = value;
            }
        }

        /// <summary>Модель, которой принадлежит данный тип номера.</summary>
        public ModelInfo Model { get; }

        /// <summary>Описание трафарета (типа номера).</summary>
        public StencilDescription Description { get; }

        /// <summary>Трафарет.</summary>
        public PlateStencilData Stencil { get; internal set; }

        public StencilInfo([NotNull] ModelInfo model, [NotNull] StencilDescription description)
        {
            Verify.Argument.IsNotNull(description, nameof(description));
            Verify.Argument.IsNotNull(model, nameof(model));

            Model = model;
            Description = description;
            // Assigned to the field directly, so the default weight skips the setter's range
            // check.
            _weight = description.DefaultWeight;
        }

        public override string ToString() => Id;
    }
}
