/*
 * Keeps user-chosen names for three vehicle movement directions and falls back to localized text
 * from the "Recar2.Core.VehicleDirectionName" scope when a name is unset or empty. The indexer
 * maps MovementDirection values onto the three properties. Configuration is stored as three
 * parameters named Undefined, Down and Up.
 */
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Localization;
using Dalledor.Storage;
using Recar2.Algorithms;

namespace Recar2.Core
{
    /// <summary>
    /// Пользовательские наименования для направлений движения транспортных средств.
    /// </summary>
    public sealed class VehicleDirectionName
    {
        private static string GetLocalizedString(string stringId, string fallback = null)
        {
            // The lookup key is the scope combined with stringId. Fallback is null unless the
            // caller gives one.
            return Locale.Current.GetString(LocalizationScope + stringId, fallback);
        }

        /// <summary>
        /// Возвращает или задает пользовательское наименование направления движения
        /// [<see cref="MovementDirection.Undefined"/>] в кадре транспортного средства.
        /// </summary>
        public string Undefined
        {
            get
            {
                // A null or empty stored name is never returned; the localized text is returned in
                // its place.
                if (string.IsNullOrEmpty(_undefined))
                    return GetLocalizedString("Undefined");

                return _undefined;
            }
            set
            {
                // A null value is ignored, so a name cannot be cleared back to null. Assigning an
                // empty string is accepted, and the getter then shows the localized text again.
                if (value != null && _undefined != value)
                    _undefined = value;
            }
        }

        /// <summary>
        /// Возвращает или задает пользовательское наименование направления движения
        /// [<see cref="MovementDirection.Up"/>] в кадре транспортного средства.
        /// </summary>
        public string Up
        {
            get
            {
                if (string.IsNullOrEmpty(_up))
                    return GetLocalizedString("Up");

                return _up;
            }
            set
            {
                if (value != null && _up != value)
                    _up = value;
            }
        }

        /// <summary>
        /// Возвращает или задает пользовательское наименование направления движения
        /// [<see cref="MovementDirection.Down"/>] в кадре транспортного средства.
        /// </summary>
        public string Down
        {
            get
            {
                if (string.IsNullOrEmpty(_down))
                    return GetLocalizedString("Down");

                return _down;
            }
            set
            {
                if (value != null && _down != value)
                    _down = value;
            }
        }

        /// <summary>
        /// Возвращает или задает пользовательское наименование направления движения <paramref name="movementDirection"/>
        /// в кадре транспортного средства.
        /// </summary>
        /// <param name="movementDirection">Направления движения транспортных средств.</param>
        /// <returns>Пользовательское наименование направления движения <paramref name="movementDirection"/>
        /// в кадре транспортного средства.</returns>
        public string this[MovementDirection movementDirection]
        {
            get
            {
                switch (movementDirection)
                {
                    // BottomUp maps to Up and TopDown maps to Down. Any other value, including an
                    // unnamed cast integer, throws ArgumentException.
                    case MovementDirection.BottomUp: return Up;
                    case MovementDirection.TopDown: return Down;
                    case MovementDirection.Undefined: return Undefined;
                    default: throw new System.ArgumentException("Invalid movement direction.", nameof(movementDirection));
                }
            }
            set
            {
                switch (movementDirection)
                {
                    // The setter uses the same mapping as the getter, so a value written for
                    // BottomUp is read back through Up.
                    case MovementDirection.BottomUp:
                        Up = value;
                        break;
                    case MovementDirection.TopDown:
                        Down = value;
                        break;
                    case MovementDirection.Undefined:
                        Undefined = value;
                        break;
                    default:
                        throw new System.ArgumentException("Invalid movement direction.", nameof(movementDirection));
                }
            }
        }

        internal void SaveConfiguration(IObjectStorageWriter writer)
        {
            Verify.Argument.IsNotNull(writer, nameof(writer));

            // The getters already substitute localized text, so these checks matter only when that
            // text is empty as well. In every case an unset name is saved as its localized text,
            // not as an empty value.
            if (string.IsNullOrEmpty(Undefined))
                Undefined = GetLocalizedString("Undefined");

            if (string.IsNullOrEmpty(Down))
                Down = GetLocalizedString("Down");

            if (string.IsNullOrEmpty(Up))
                Up = GetLocalizedString("Up");

            writer.WriteParameter(nameof(Undefined), Undefined);
            writer.WriteParameter(nameof(Down), Down);
            writer.WriteParameter(nameof(Up), Up);
        }

        internal void LoadConfiguration(IObjectStorageReader reader)
        {
            Verify.Argument.IsNotNull(reader, nameof(reader));

            // Passes each localized text as the default for a missing parameter. A null result is
            // dropped by the setter, leaving the previous name.
            Undefined = reader.TryReadParameter(nameof(Undefined), GetLocalizedString("Undefined"));
            Down = reader.TryReadParameter(nameof(Down), GetLocalizedString("Down"));
            Up = reader.TryReadParameter(nameof(Up), GetLocalizedString("Up"));
        }

        /// <summary>
        /// Overwrites any custom names with the localized texts. Because the setters ignore null, a
        /// lookup that yields null leaves the old value in place.
        /// </summary>
        internal void SetDefaults()
        {
            Undefined = GetLocalizedString("Undefined");
            Down = GetLocalizedString("Down");
            Up = GetLocalizedString("Up");
        }

        /// <summary>
        /// Null or empty means "use the localized text"; these fields hold only names that were
        /// explicitly set.
        /// </summary>
        private string _undefined;
        private string _up;
        private string _down;

        private static LocalizationScope LocalizationScope { get; } =
            new LocalizationScope("Recar2.Core.VehicleDirectionName");
    }
}
