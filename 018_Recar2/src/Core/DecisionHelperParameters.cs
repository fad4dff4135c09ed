/*
 * Immutable set of three decision-helper values: whether movement direction is ignored when
 * decisions are compared, the decision history length, and whether the known-plate list is used.
 * Defaults supplies true, 1000 and false. The nested serializer maps each value to a named storage
 * parameter, reading with a default and writing every value back.
 */
using Recar2.Algorithms;
using Dalledor.Setup.Settings;
using Dalledor.AppServices;
using Dalledor.Storage;
using Dalledor.Verify;

namespace Recar2.Core
{
    internal sealed class DecisionHelperParameters
    {
        public DecisionHelperParameters(bool ignoreMovementDirection, int decisionHistoryLength, bool knownPlateListEnabled)
        {
            IgnoreMovementDirection = ignoreMovementDirection;
            DecisionHistoryLength = decisionHistoryLength;
            KnownPlateListEnabled = knownPlateListEnabled;
        }

        /// <summary>
        /// Не учитывать информацию о направлении движения ТС при сверке
        /// </summary>
        public bool IgnoreMovementDirection { get; }

        /// <summary>
        /// Максимальный размер листа решений
        /// </summary>
        public int DecisionHistoryLength { get; }

        /// <summary>
        /// Turns use of the known-plate list on or off; false in Defaults.
        /// </summary>
        public bool KnownPlateListEnabled { get; }

        /// <summary>
        /// Стандартные параметры
        /// </summary>
        public static DecisionHelperParameters Defaults { get; } =
            new DecisionHelperParameters(true, 1000, false);

        /// <summary>
        /// Сериализатор <see cref="DecisionHelperParameters"/>.
        /// </summary>
        public static IParametersSerializer<DecisionHelperParameters> Serializer { get; } = new SerializerImpl();

        /// <summary>
        /// Сериализатор <see cref="DecisionHelperParameters"/>.
        /// </summary>
        private sealed class SerializerImpl : IParametersSerializer<DecisionHelperParameters>
        {
            public DecisionHelperParameters Load(IObjectStorageReader reader)
            {
                Argument.IsNotNull(reader, nameof(reader));

                // Each key is read with the matching Defaults value as its fallback argument, and
                // the key strings must match those in Save for stored values to be found again.
                return new DecisionHelperParameters(
                    reader.TryReadParameter("IgnoreMovementDirection", Defaults.IgnoreMovementDirection),
                    reader.TryReadParameter("DecisionHistoryLength", Defaults.DecisionHistoryLength),
                    reader.TryReadParameter("KnownPlateListEnabled", Defaults.KnownPlateListEnabled));
            }

            public void Save(DecisionHelperParameters parameters, IObjectStorageWriter writer)
            {
                Argument.IsNotNull(parameters, nameof(parameters));
                Argument.IsNotNull(writer, nameof(writer));

                // All three values are written on every save, under the same key names that Load
                // reads.
                writer.WriteParameter("IgnoreMovementDirection", parameters.IgnoreMovementDirection);
                writer.WriteParameter("DecisionHistoryLength", parameters.DecisionHistoryLength);
                writer.WriteParameter("KnownPlateListEnabled", parameters.KnownPlateListEnabled);
            }
        }
    }
}
