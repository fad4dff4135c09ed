using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Gardalor
{
    /// <summary>
    /// Turns a decoded picture (8-bit grey, BGR24 or BGRA32 rows) into a bitmap.
    /// </summary>
    public static class ImageDataProcessor
    {
        public static Bitmap ToBitmap(ImageData image)
        {
            PixelFormat format = image.BitsPerPixel == 32 ? PixelFormat.Format32bppRgb : PixelFormat.Format24bppRgb;
            var bitmap = new Bitmap(image.Width, image.Height, format);
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, format);
            try
            {
                var row = new byte[bits.Stride];
                for (int y = 0; y < image.Height; y++)
                {
                    int source = y * image.Stride;
                    if (image.BitsPerPixel == 8)
                    {
                        // A grey value goes to all three colour bytes.
                        for (int x = 0; x < image.Width; x++)
                            row[3 * x] = row[3 * x + 1] = row[3 * x + 2] = image.Data[source + x];
                    }
                    else
                    {
                        System.Array.Copy(image.Data, source, row, 0, System.Math.Min(image.Stride, bits.Stride));
                    }
                    Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, bits.Stride);
                }
            }
            finally
            {
                bitmap.UnlockBits(bits);
            }
            return bitmap;
        }
    }
}
