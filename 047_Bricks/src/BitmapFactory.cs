using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

/// <summary>
/// Builds GDI+ bitmaps from BGR24 frame bytes.
/// </summary>
public static class BitmapFactory
{
	/// <summary>
	/// The row length of the source is taken as data.Length / height, so padded frames copy too.
	/// </summary>
	public static Bitmap CreateBitmap(int width, int height, byte[] data)
	{
		var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
		var bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
		try
		{
			int sourceStride = data.Length / height;
			int rowLength = Math.Min(sourceStride, Math.Min(bits.Stride, width * 3));
			for (int y = 0; y < height; y++)
				Marshal.Copy(data, y * sourceStride, bits.Scan0 + y * bits.Stride, rowLength);
		}
		finally
		{
			bitmap.UnlockBits(bits);
		}
		return bitmap;
	}
}
