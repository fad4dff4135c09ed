using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Gardalor.ScheduledReports.ReportResults
{
    public static class ChartImageConverter
    {
        /// <summary>The bitmap's pixels as a 24-bit (B, G, R) image taken at the given time.</summary>
        public static ImageData ToImageData(Bitmap bitmap, DateTime timestamp)
        {
            var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData bits = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                var data = new byte[bits.Stride * bits.Height];
                Marshal.Copy(bits.Scan0, data, 0, data.Length);
                return new ImageData(bitmap.Width, bitmap.Height, data, timestamp, 24, bits.Stride);
            }
            finally
            {
                bitmap.UnlockBits(bits);
            }
        }
    }
}
