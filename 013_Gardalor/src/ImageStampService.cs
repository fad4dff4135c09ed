using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Gardalor
{
    /// <summary>
    /// Makes a picture (BGR24 rows, the bitmap's size) out of a bitmap.
    /// </summary>
    public static class ImageStampService
    {
        public static ImageData ToSizedImageData(Bitmap bitmap, System.DateTime timestamp)
        {
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                var image = new ImageData(bitmap.Width, bitmap.Height, timestamp, 24, 0);
                for (int y = 0; y < bitmap.Height; y++)
                    Marshal.Copy(bits.Scan0 + y * bits.Stride, image.Data, y * image.Stride, image.Stride);
                return image;
            }
            finally
            {
                bitmap.UnlockBits(bits);
            }
        }
    }
}
