using System;

namespace Configurator
{
    /// <summary>Arithmetic that the stream editors show: a frame's proportion in small whole numbers (1920 x 1080 as 16:9).</summary>
    internal static class MathHelper
    {
        /// <summary>
        /// The ratio as whole numbers w:h with h at most maxDenominator: the smallest h that gives the ratio within
        /// half a percent, else the h that comes closest.
        /// </summary>
        public static void ExpressRatioInIntegers(double ratio, int maxDenominator, out double w, out double h)
        {
            var bestError = double.MaxValue;
            w = Math.Round(ratio);
            h = 1;
            for (var q = 1; q <= maxDenominator; q++)
            {
                var p = Math.Round(ratio * q);
                if (p < 1)
                    continue;
                var error = Math.Abs(p / q - ratio) / ratio;
                if (error < 0.005)
                {
                    w = p;
                    h = q;
                    return;
                }
                if (error < bestError)
                {
                    bestError = error;
                    w = p;
                    h = q;
                }
            }
        }
    }
}
