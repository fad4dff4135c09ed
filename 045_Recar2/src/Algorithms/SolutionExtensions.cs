/*
 * Keeps integer and floating-point values within bounds, either by substituting a default, by
 * clamping to the nearest bound, or by raising to a floor. Each helper is a stateless inlined
 * check that returns its input unchanged when it already fits.
 */
using System.Runtime.CompilerServices;

namespace Recar2.Algorithms
{
    internal static class SolutionExtensions  
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.DebuggerStepThrough]
        public static int GetSafeValueInRange(this int value, int lowerBoundInclusive, int upperBoundInclusive, int defaultValue)
        {
            // An out-of-range value is replaced by defaultValue rather than clamped, so (15, 0,
            // 10, 5) gives 5; defaultValue itself is not checked against the bounds.
            if (value < lowerBoundInclusive)
            {
                value = defaultValue;
            }
            else if (value > upperBoundInclusive)
            {
                value = defaultValue;
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.DebuggerStepThrough]
        public static int GetSafeValueInRange(this int value, int lowerBoundInclusive, int upperBoundInclusive)
        {
            // Clamps to the nearer bound, so (15, 0, 10) gives 10 and (-3, 0, 10) gives 0.
            if (value < lowerBoundInclusive)
            {
                value = lowerBoundInclusive;
            }
            else if (value > upperBoundInclusive)
            {
                value = upperBoundInclusive;
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.DebuggerStepThrough]
        public static int GetSafeValueUpper(this int value, int lowerBoundInclusive) { return value >= lowerBoundInclusive ? value : lowerBoundInclusive; }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.DebuggerStepThrough]
        public static double GetSafeValueUpper(this double value, double lowerBoundInclusive) { return value >= lowerBoundInclusive ? value : lowerBoundInclusive; }

        /// <summary>
        /// The float result widens to double, and a NaN input fails the comparison and so yields
        /// the bound.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.DebuggerStepThrough]
        public static double GetSafeValueUpper(this float value, float lowerBoundInclusive) { return value >= lowerBoundInclusive ? value : lowerBoundInclusive; }
    }
}
