using System;

namespace Gardalor.Analysis.Classifier
{
    /// <summary>
    /// The brightness of a frame as a summed-area table: the mean of any rectangle in constant time.
    /// </summary>
    public class FeatureModel
    {
        private readonly long[] _sums;

        /// <summary>
        /// Brightness of a frame of 1 (grey), 3 (BGR) or 4 (BGRA) bytes a pixel: the mean of its colour bytes.
        /// </summary>
        public FeatureModel(byte[] data, int width, int height, int stride, int bytesPerPixel)
        {
            Width = width;
            Height = height;
            _sums = new long[(width + 1) * (height + 1)];
            var colours = Math.Min(bytesPerPixel, 3);
            for (var y = 0; y < height; y++)
            {
                long row = 0;
                for (var x = 0; x < width; x++)
                {
                    var p = y * stride + x * bytesPerPixel;
                    var sum = 0;
                    for (var c = 0; c < colours; c++)
                        sum += data[p + c];
                    row += sum / colours;
                    _sums[(y + 1) * (width + 1) + x + 1] = _sums[y * (width + 1) + x + 1] + row;
                }
            }
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Mean brightness of the rectangle, clipped to the frame; 0 when nothing of it is inside.
        /// </summary>
        public double Mean(int x, int y, int width, int height)
        {
            int x0 = Math.Max(x, 0), y0 = Math.Max(y, 0);
            int x1 = Math.Min(x + width, Width), y1 = Math.Min(y + height, Height);
            if (x1 <= x0 || y1 <= y0)
                return 0;
            var w = Width + 1;
            var sum = _sums[y1 * w + x1] - _sums[y0 * w + x1] - _sums[y1 * w + x0] + _sums[y0 * w + x0];
            return (double)sum / ((x1 - x0) * (y1 - y0));
        }

        /// <summary>
        /// The same frame at another size, each pixel the mean of the area it covers.
        /// </summary>
        public FeatureModel Resize(int width, int height)
        {
            var grey = new byte[width * height];
            double sx = (double)Width / width, sy = (double)Height / height;
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                {
                    int x0 = (int)(x * sx), y0 = (int)(y * sy);
                    int x1 = Math.Max((int)((x + 1) * sx), x0 + 1), y1 = Math.Max((int)((y + 1) * sy), y0 + 1);
                    grey[y * width + x] = (byte)Math.Round(Mean(x0, y0, x1 - x0, y1 - y0));
                }
            return new FeatureModel(grey, width, height, width, 1);
        }
    }
}
