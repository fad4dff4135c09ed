using System;

namespace Gardalor
{
    /// <summary>
    /// A decoded picture: its pixels row by row (Stride bytes a row), its size, its pixel depth and
    /// the time of the frame it came from.
    /// </summary>
    public class ImageData
    {
        public ImageData(int width, int height, byte[] data, DateTime timestamp, int bitsPerPixel, int stride)
        {
            Width = width;
            Height = height;
            Timestamp = timestamp;
            BitsPerPixel = bitsPerPixel;
            // A stride of 0 means rows packed without padding.
            Stride = stride > 0 ? stride : width * ((bitsPerPixel + 7) / 8);
            Data = data ?? new byte[Stride * height];
        }

        /// <summary>Makes an image with a zeroed buffer of its own.</summary>
        public ImageData(int width, int height, DateTime timestamp, int bitsPerPixel, int stride)
            : this(width, height, null, timestamp, bitsPerPixel, stride)
        {
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int Stride { get; private set; }

        public int BitsPerPixel { get; private set; }

        public DateTime Timestamp { get; set; }

        public byte[] Data { get; private set; }

        /// <summary>A copy that shares no buffer with the source.</summary>
        public static ImageData GetDeepCopy(ImageData source)
        {
            if (source == null)
                return null;
            return new ImageData(source.Width, source.Height, (byte[])source.Data.Clone(), source.Timestamp, source.BitsPerPixel, source.Stride);
        }
    }
}
