namespace Ltv.Gorizont.Sdk.PlugIns.Math.Metrics.Grayscale
{
    /// <summary>
    /// Colour space conversions of single pixels.
    /// </summary>
    public static class ColorConverter
    {
        /// <summary>
        /// CIE L*a*b* (D65) of an sRGB pixel given as blue, green and red: lightness 0..100, a* green (-) to red (+),
        /// b* blue (-) to yellow (+).
        /// </summary>
        public static void Convert(byte blue, byte green, byte red, out double lightness, out double a, out double b)
        {
            double r = Linear(red), g = Linear(green), bl = Linear(blue);
            double x = (0.4124564 * r + 0.3575761 * g + 0.1804375 * bl) / 0.95047;
            double y = 0.2126729 * r + 0.7151522 * g + 0.0721750 * bl;
            double z = (0.0193339 * r + 0.1191920 * g + 0.9503041 * bl) / 1.08883;
            double fx = F(x), fy = F(y), fz = F(z);
            lightness = 116 * fy - 16;
            a = 500 * (fx - fy);
            b = 200 * (fy - fz);
        }

        private static double Linear(byte channel)
        {
            double c = channel / 255.0;
            return c <= 0.04045 ? c / 12.92 : System.Math.Pow((c + 0.055) / 1.055, 2.4);
        }

        private static double F(double t)
        {
            return t > 216.0 / 24389 ? System.Math.Pow(t, 1.0 / 3) : (24389.0 / 27 * t + 16) / 116;
        }
    }
}
