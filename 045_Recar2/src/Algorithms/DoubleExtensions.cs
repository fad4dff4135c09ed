using System;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет методы-расширения для <see cref="double" />.
    /// </summary>
    public static class DoubleExtensions
    {
        public static bool AlmostEqual(this double val1, double val2, double epsilon = 1e-6)
        {
            // The comparison is strict, so a difference exactly equal to epsilon counts as not
            // equal.
            return Math.Abs(val1 - val2) < epsilon;
        }
    }
}
