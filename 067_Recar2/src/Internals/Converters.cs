/*
 * Maps three pairs of enums one to one between the public Recar2 types and the internal
 * Recar2.Algorithms types, in both directions. Each method is a switch over the known members. A
 * member added to either enum therefore needs a case in both directions. An unmapped value,
 * including an undefined integer cast to the enum, throws ArgumentOutOfRangeException carrying the
 * argument name and the value.
 */
using Recar2;
using Recar2.Algorithms;
using ProcessingStrategy = Recar2.ProcessingStrategy;
using System;

namespace Internals
{
    internal static class Converters
    {
        /// <summary>
        /// Internal localization strategy to public processing strategy: Base, PreLocalization and
        /// Lite each map to the member of the same name.
        /// </summary>
        public static ProcessingStrategy FromInternal(this LocalizationStrategy value) {
            switch (value) {
                case LocalizationStrategy.Base: return ProcessingStrategy.Base;
                case LocalizationStrategy.PreLocalization: return ProcessingStrategy.PreLocalization;
                case LocalizationStrategy.Lite: return ProcessingStrategy.Lite;
                default: throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        /// <summary>
        /// Inverse of the method above, so a round trip returns the starting value for every mapped
        /// member.
        /// </summary>
        public static LocalizationStrategy ToInternal(this ProcessingStrategy value) {
            switch (value) {
                case ProcessingStrategy.Base: return LocalizationStrategy.Base;
                case ProcessingStrategy.PreLocalization: return LocalizationStrategy.PreLocalization;
                case ProcessingStrategy.Lite: return LocalizationStrategy.Lite;
                default: throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        /// <summary>
        /// Plate size mode to zone size mode; Relative and Pixel keep their names.
        /// </summary>
        public static ZoneSizeMode FromInternal(this PlateSizeMode mode) {
            switch (mode) {
                case PlateSizeMode.Relative: return ZoneSizeMode.Relative;
                case PlateSizeMode.Pixel: return ZoneSizeMode.Pixel;
                default: throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        /// <summary>
        /// Inverse of the method above: Relative maps to Relative and Pixel to Pixel.
        /// </summary>
        public static PlateSizeMode ToInternal(this ZoneSizeMode mode) {
            switch (mode) {
                case ZoneSizeMode.Relative: return PlateSizeMode.Relative;
                case ZoneSizeMode.Pixel: return PlateSizeMode.Pixel;
                default: throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        /// <summary>
        /// Both enums are named ZoneSearchMethod, so each is fully qualified here. FirstGood and
        /// ProcessAll map across unchanged.
        /// </summary>
        public static Recar2.ZoneSearchMethod FromInternal(this Recar2.Algorithms.ZoneSearchMethod method) {
            switch (method) {
                case Recar2.Algorithms.ZoneSearchMethod.FirstGood: return Recar2.ZoneSearchMethod.FirstGood;
                case Recar2.Algorithms.ZoneSearchMethod.ProcessAll: return Recar2.ZoneSearchMethod.ProcessAll;
                default: throw new ArgumentOutOfRangeException(nameof(method), method, null);
            }
        }

        /// <summary>
        /// Inverse of the method above; both ZoneSearchMethod types stay fully qualified to keep
        /// them apart.
        /// </summary>
        public static Recar2.Algorithms.ZoneSearchMethod ToInternal(this Recar2.ZoneSearchMethod method) {
            switch (method) {
                case Recar2.ZoneSearchMethod.FirstGood: return Recar2.Algorithms.ZoneSearchMethod.FirstGood;
                case Recar2.ZoneSearchMethod.ProcessAll: return Recar2.Algorithms.ZoneSearchMethod.ProcessAll;
                default: throw new ArgumentOutOfRangeException(nameof(method), method, null);
            }
        }
    }
}
