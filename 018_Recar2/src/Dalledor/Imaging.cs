using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Dalledor.IPL.Primitives;
using Dalledor.Imaging.GdiPlus;

// Image matrices and conversions of the Dalledor base library (missing from the repository), written from their
// callers in the Recar2 engine: gray (Matrix) and 24-bit color (ColorMatrix) matrices that copy into each other,
// pinned image data for the recognition phases, and System.Drawing bitmaps in and out.
namespace Dalledor.Imaging
{
    /// <summary>An image matrix of any pixel type; copying between types converts the pixels.</summary>
    public interface IImageMatrix : IMatrix, ICloneable
    {
        bool IsEmpty { get; }

        void Resize(int width, int height);

        void CopyTo(IImageMatrix target);
    }

    public enum MatrixType
    {
        Gray8,
        Color24,
    }

    /// <summary>A matrix of Width × Height pixels of type T, row by row.</summary>
    public abstract class BaseMatrix<T> : IImageMatrix, IPixelAccess where T : struct
    {
        public int Width { get; private set; }

        public int Height { get; private set; }

        public T[] Data { get; private set; } = new T[0];

        public bool IsEmpty => Width == 0 || Height == 0;

        public void Resize(int width, int height)
        {
            if (width < 0 || height < 0)
                throw new ArgumentOutOfRangeException(width < 0 ? nameof(width) : nameof(height));
            if (width == Width && height == Height)
                return;
            Width = width;
            Height = height;
            Data = new T[width * height];
        }

        /// <summary>Copies the pixels into the target, which takes this size; other pixel types are converted.</summary>
        public void CopyTo(IImageMatrix target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            target.Resize(Width, Height);
            if (target is BaseMatrix<T> same && same.GetType() == GetType())
            {
                Array.Copy(Data, same.Data, Data.Length);
                return;
            }
            CopyTo(target, new Primitives.Rectangle(0, 0, Width, Height), 0, 0);
        }

        /// <summary>Copies the area of this matrix into the target at (x, y); what falls outside the target is left out.</summary>
        public void CopyTo(IImageMatrix target, Primitives.Rectangle area, int x, int y)
        {
            var to = (IPixelAccess)target;
            for (int row = 0; row < area.Height; row++)
            {
                int sy = area.Y + row, ty = y + row;
                if (sy < 0 || sy >= Height || ty < 0 || ty >= target.Height)
                    continue;
                for (int col = 0; col < area.Width; col++)
                {
                    int sx = area.X + col, tx = x + col;
                    if (sx < 0 || sx >= Width || tx < 0 || tx >= target.Width)
                        continue;
                    to.SetPixel(ty * target.Width + tx, GetRgb(sy * Width + sx));
                }
            }
        }

        object ICloneable.Clone()
        {
            var clone = CreateEmpty();
            CopyTo(clone);
            return clone;
        }

        protected abstract IImageMatrix CreateEmpty();

        /// <summary>The pixel at the index as 0xRRGGBB.</summary>
        protected internal abstract int GetRgb(int index);

        protected internal abstract void SetRgb(int index, int rgb);

        int IPixelAccess.GetPixel(int index) => GetRgb(index);

        void IPixelAccess.SetPixel(int index, int rgb) => SetRgb(index, rgb);

        public override string ToString() => $"{GetType().Name} {Width}x{Height}";
    }

    internal interface IPixelAccess
    {
        int GetPixel(int index);

        void SetPixel(int index, int rgb);
    }

    /// <summary>A 24-bit color image, one 0xRRGGBB value a pixel.</summary>
    public class ColorMatrix : BaseMatrix<int>
    {
        public new ColorMatrix Clone()
        {
            var clone = new ColorMatrix();
            CopyTo(clone);
            return clone;
        }

        public void Load(ColorMatrixBitmapReader reader, Bitmap bitmap)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            reader.Read(bitmap, this);
        }

        protected override IImageMatrix CreateEmpty() => new ColorMatrix();

        protected internal override int GetRgb(int index) => Data[index];

        protected internal override void SetRgb(int index, int rgb) => Data[index] = rgb & 0xFFFFFF;
    }

    public enum ImageDataFormat
    {
        Y8,
    }

    /// <summary>A row-ordered block of pixels in unmanaged memory.</summary>
    public readonly struct ImageDataSlice
    {
        public ImageDataSlice(IntPtr scan0, int stride)
        {
            Scan0 = scan0;
            Stride = stride;
        }

        public IntPtr Scan0 { get; }

        public int Stride { get; }
    }

    /// <summary>Image data handed to the recognition phases; the owner releases what backs it on Dispose.</summary>
    public class ImageData : IDisposable
    {
        public ImageData(ImageDataSlice slice, int width, int height, ImageDataFormat format)
        {
            Slice = slice;
            Width = width;
            Height = height;
            Format = format;
        }

        public ImageDataSlice Slice { get; }

        public int Width { get; }

        public int Height { get; }

        public ImageDataFormat Format { get; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public static class ImageMatrixExtensions
    {
        /// <summary>The matrix in 8-bit gray: itself when it is gray, else a converted copy.</summary>
        public static Matrix ToMatrix(this IImageMatrix matrix)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));
            if (matrix is Matrix gray)
                return gray;
            var copy = new Matrix();
            matrix.CopyTo(copy);
            return copy;
        }
    }

    /// <summary>Pixel conversions between matrices, image data and locked bitmaps.</summary>
    public static class ColorSpaceConverter
    {
        /// <summary>Writes the matrix as 8-bit gray into the image data, which must have its size.</summary>
        public static void Convert(IImageMatrix source, ImageData target)
        {
            if (source == null || target == null)
                throw new ArgumentNullException(source == null ? nameof(source) : nameof(target));
            if (source.Width != target.Width || source.Height != target.Height)
                throw new ArgumentException("The image data must have the size of the matrix.", nameof(target));
            var gray = source as Matrix ?? new Matrix();
            if (!ReferenceEquals(gray, source))
                source.CopyTo(gray);
            for (int y = 0; y < gray.Height; y++)
                Marshal.Copy(gray.Data, y * gray.Width, target.Slice.Scan0 + y * target.Slice.Stride, gray.Width);
        }

        /// <summary>Reads a 24- or 32-bit locked bitmap into the matrix, which takes its size.</summary>
        public static void Convert(LockedBitmapData source, IImageMatrix target)
        {
            if (source == null || target == null)
                throw new ArgumentNullException(source == null ? nameof(source) : nameof(target));
            var data = source.Data;
            int bpp = Image.GetPixelFormatSize(data.PixelFormat) / 8;
            var color = new ColorMatrix();
            color.Resize(data.Width, data.Height);
            var row = new byte[data.Stride];
            for (int y = 0; y < data.Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Stride);
                for (int x = 0; x < data.Width; x++)
                {
                    int i = x * bpp;
                    color.Data[y * data.Width + x] = (row[i + 2] << 16) | (row[i + 1] << 8) | row[i];
                }
            }
            color.CopyTo(target);
        }
    }
}

namespace Dalledor.Imaging.GdiPlus
{
    /// <summary>A bitmap locked for reading or writing; Dispose unlocks it.</summary>
    public sealed class LockedBitmapData : IDisposable
    {
        private readonly Bitmap _bitmap;

        internal LockedBitmapData(Bitmap bitmap, BitmapData data)
        {
            _bitmap = bitmap;
            Data = data;
        }

        public BitmapData Data { get; private set; }

        public void Dispose()
        {
            if (Data != null)
            {
                _bitmap.UnlockBits(Data);
                Data = null;
            }
        }
    }

    /// <summary>Reads bitmaps into color matrices.</summary>
    public sealed class ColorMatrixBitmapReader
    {
        public static ColorMatrixBitmapReader Instance { get; } = new ColorMatrixBitmapReader();

        public void Read(Bitmap bitmap, ColorMatrix target)
        {
            if (bitmap == null)
                throw new ArgumentNullException(nameof(bitmap));
            using (var data = bitmap.Lock(ImageLockMode.ReadOnly))
                ColorSpaceConverter.Convert(data, target);
        }
    }

    /// <summary>Reads bitmaps into gray matrices.</summary>
    public sealed class MatrixBitmapReader
    {
        public static MatrixBitmapReader Instance { get; } = new MatrixBitmapReader();

        public void Read(Bitmap bitmap, Matrix target)
        {
            if (bitmap == null)
                throw new ArgumentNullException(nameof(bitmap));
            using (var data = bitmap.Lock(ImageLockMode.ReadOnly))
                ColorSpaceConverter.Convert(data, target);
        }
    }

    public static class BitmapExtensions
    {
        /// <summary>Locks the whole bitmap in 24-bit RGB.</summary>
        public static LockedBitmapData Lock(this Bitmap bitmap, ImageLockMode mode)
        {
            if (bitmap == null)
                throw new ArgumentNullException(nameof(bitmap));
            var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), mode, PixelFormat.Format24bppRgb);
            return new LockedBitmapData(bitmap, data);
        }

        /// <summary>A 24-bit bitmap of the whole matrix; null when the matrix is empty.</summary>
        public static Bitmap TryCreateBitmap(this IImageMatrix matrix)
        {
            return matrix == null || matrix.IsEmpty ? null : matrix.TryCreateBitmap(new System.Drawing.Rectangle(0, 0, matrix.Width, matrix.Height));
        }

        /// <summary>A 24-bit bitmap of the area of the matrix; null when the area is empty.</summary>
        public static Bitmap TryCreateBitmap(this IImageMatrix matrix, System.Drawing.Rectangle area)
        {
            if (matrix == null || area.Width <= 0 || area.Height <= 0)
                return null;
            var bitmap = new Bitmap(area.Width, area.Height, PixelFormat.Format24bppRgb);
            matrix.FillBitmap(bitmap, area);
            return bitmap;
        }

        /// <summary>Writes the area of the matrix into a bitmap of the area's size; false when the sizes differ.</summary>
        public static bool FillBitmap(this IImageMatrix matrix, Bitmap bitmap, System.Drawing.Rectangle area)
        {
            if (matrix == null || bitmap == null || bitmap.Width != area.Width || bitmap.Height != area.Height)
                return false;
            var pixels = (IPixelAccess)matrix;
            using (var locked = bitmap.Lock(ImageLockMode.WriteOnly))
            {
                var data = locked.Data;
                var row = new byte[data.Stride];
                for (int y = 0; y < area.Height; y++)
                {
                    int sy = area.Y + y;
                    for (int x = 0; x < area.Width; x++)
                    {
                        int sx = area.X + x;
                        int rgb = sx >= 0 && sy >= 0 && sx < matrix.Width && sy < matrix.Height ? pixels.GetPixel(sy * matrix.Width + sx) : 0;
                        row[x * 3] = (byte)rgb;
                        row[x * 3 + 1] = (byte)(rgb >> 8);
                        row[x * 3 + 2] = (byte)(rgb >> 16);
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
                }
            }
            return true;
        }
    }
}
