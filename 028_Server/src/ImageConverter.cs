using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Gardalor;

/// <summary>
/// Pictures of the detector's images for its debug output.
/// </summary>
internal static class ImageConverter
{
    /// <summary>A 24-bit bitmap of a BGR24 image.</summary>
    public static Bitmap ToBitmap(ImageData image)
    {
        var bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
        var data = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
        for (int y = 0; y < image.Height; y++)
            Marshal.Copy(image.Data, y * image.Stride, data.Scan0 + y * data.Stride, image.Width * 3);
        bitmap.UnlockBits(data);
        return bitmap;
    }
}
