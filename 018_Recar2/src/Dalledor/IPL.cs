using System;

// Image matrices of the Dalledor base library (missing from the repository), written from their callers in the
// Recar2 engine: an 8-bit gray matrix of Width × Height pixels, row by row.
namespace Dalledor.IPL.Primitives
{
    public interface IMatrix
    {
        int Width { get; }

        int Height { get; }
    }
}

namespace Dalledor.IPL.Primitives
{
    /// <summary>An 8-bit gray image; empty until it is given a size.</summary>
    public class Matrix : IMatrix
    {
        public Matrix()
        {
            Data = new byte[0];
        }

        public Matrix(int width, int height)
        {
            Resize(width, height);
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>The pixels, Width bytes a row.</summary>
        public byte[] Data { get; private set; }

        public bool IsEmpty => Width == 0 || Height == 0;

        public void Resize(int width, int height)
        {
            if (width < 0 || height < 0)
                throw new ArgumentOutOfRangeException(width < 0 ? nameof(width) : nameof(height));
            if (width == Width && height == Height && Data != null)
                return;
            Width = width;
            Height = height;
            Data = new byte[width * height];
        }

        public byte this[int x, int y]
        {
            get => Data[y * Width + x];
            set => Data[y * Width + x] = value;
        }
    }
}
