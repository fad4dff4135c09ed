using System;
using System.Drawing;

namespace Gardalor
{
    /// <summary>
    /// Interpolation of a resize.
    /// </summary>
    public enum IppScaleQuality
    {
        Nearest,
        Linear
    }

    public static class ScaleQualityFactory
    {
        /// <summary>
        /// Index of a quality setting: 0 is the fastest (nearest pixel), any higher index linear.
        /// </summary>
        public static IppScaleQuality GetIppQualityByIndex(int index)
        {
            return index <= 0 ? IppScaleQuality.Nearest : IppScaleQuality.Linear;
        }
    }

    /// <summary>
    /// Resizes packed frames (whole bytes a pixel, e.g. BGR24) in managed code.
    /// </summary>
    public class ImageResizeService
    {
        public static ImageResizeService Create()
        {
            return new ImageResizeService();
        }

        public ImageData DoResize(ImageData source, Size size, IppScaleQuality quality)
        {
            int channels = source.BitsPerPixel / 8;
            var result = new ImageData(size.Width, size.Height, source.Timestamp, source.BitsPerPixel, 0);
            double sx = (double)source.Width / size.Width;
            double sy = (double)source.Height / size.Height;
            for (int y = 0; y < size.Height; y++)
            {
                // Pixel centres map onto pixel centres.
                double fy = Math.Min(Math.Max((y + 0.5) * sy - 0.5, 0), source.Height - 1);
                int y0 = quality == IppScaleQuality.Nearest ? (int)Math.Round(fy) : (int)fy;
                int y1 = Math.Min(y0 + 1, source.Height - 1);
                double wy = quality == IppScaleQuality.Nearest ? 0 : fy - y0;
                for (int x = 0; x < size.Width; x++)
                {
                    double fx = Math.Min(Math.Max((x + 0.5) * sx - 0.5, 0), source.Width - 1);
                    int x0 = quality == IppScaleQuality.Nearest ? (int)Math.Round(fx) : (int)fx;
                    int x1 = Math.Min(x0 + 1, source.Width - 1);
                    double wx = quality == IppScaleQuality.Nearest ? 0 : fx - x0;
                    for (int c = 0; c < channels; c++)
                    {
                        double top = Pixel(source, x0, y0, c) * (1 - wx) + Pixel(source, x1, y0, c) * wx;
                        double bottom = Pixel(source, x0, y1, c) * (1 - wx) + Pixel(source, x1, y1, c) * wx;
                        result.Data[y * result.Stride + x * channels + c] = (byte)Math.Round(top * (1 - wy) + bottom * wy);
                    }
                }
            }
            return result;
        }

        private static byte Pixel(ImageData image, int x, int y, int channel)
        {
            return image.Data[y * image.Stride + x * (image.BitsPerPixel / 8) + channel];
        }
    }
}
