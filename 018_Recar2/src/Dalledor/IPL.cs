using System;
using Dalledor.Imaging;
using Dalledor.Imaging.GdiPlus;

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
    public class Matrix : BaseMatrix<byte>
    {
        public Matrix()
        {
        }

        public Matrix(int width, int height)
        {
            Resize(width, height);
        }

        public byte this[int x, int y]
        {
            get => Data[y * Width + x];
            set => Data[y * Width + x] = value;
        }

        public static Matrix LoadFrom(MatrixBitmapReader reader, System.Drawing.Bitmap bitmap)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            var matrix = new Matrix();
            reader.Read(bitmap, matrix);
            return matrix;
        }

        public new Matrix Clone()
        {
            var clone = new Matrix();
            CopyTo(clone);
            return clone;
        }

        protected override IImageMatrix CreateEmpty() => new Matrix();

        protected internal override int GetRgb(int index)
        {
            int v = Data[index];
            return (v << 16) | (v << 8) | v;
        }

        protected internal override void SetRgb(int index, int rgb)
        {
            // Luma of the ITU-R BT.601 weights, in integers.
            Data[index] = (byte)((((rgb >> 16) & 0xFF) * 299 + ((rgb >> 8) & 0xFF) * 587 + (rgb & 0xFF) * 114) / 1000);
        }
    }
}
