using System;

namespace Gardalor.Interfaces
{
    /// <summary>
    /// Colour conversions of single pixels.
    /// </summary>
    public static class ColorConversion
    {
        /// <summary>
        /// Grey level of an RGB pixel (ITU-R BT.601 luma weights), raised by offset and kept within 0..255.
        /// </summary>
        public static double RgbToGray(double red, double green, double blue, byte offset)
        {
            double gray = 0.299 * red + 0.587 * green + 0.114 * blue + offset;
            return Math.Min(255.0, Math.Max(0.0, gray));
        }
    }
}
