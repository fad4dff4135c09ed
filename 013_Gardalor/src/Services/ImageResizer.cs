using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Gardalor.Services
{
    /// <summary>
    /// The host's image resizing (IImageResizer) for analysts and client plug-ins: pictures of 8-bit channels (BGR,
    /// BGRA, grey) scaled with bilinear interpolation, or with the nearest pixel at ScaleQuality.Low.
    /// </summary>
    public class ImageResizer : IImageResizer
    {
        public void ScaleBgrV(byte[] bgrV, ref byte[] bgrV1, int srcW, int srcH, int srcNChannels, int srcStride, int dstW, int dstH,
            ref int dstStride, ScaleQuality quality)
        {
            if (dstStride < dstW * srcNChannels)
                dstStride = dstW * srcNChannels;
            if (bgrV1 == null || bgrV1.Length < dstStride * dstH)
                bgrV1 = new byte[dstStride * dstH];
            Scale(bgrV, 0, srcW, srcH, srcStride, bgrV1, 0, dstW, dstH, dstStride, srcNChannels, quality);
        }

        public bool ScaleBgrV(IReferencedImage srcImage, IReferencedImage dstImage, ScaleQuality quality)
        {
            if (srcImage == null || dstImage == null || srcImage.BitPerPixel != dstImage.BitPerPixel)
                return false;
            var src = ReadBytes(srcImage);
            return src != null && ScaleInto(new ImageData(srcImage.Size.Width, srcImage.Size.Height, src, srcImage.Timestamp,
                srcImage.BitPerPixel, srcImage.Stride), new Rectangle(Point.Empty, srcImage.Size), dstImage, quality);
        }

        public ImageData ScaleImage(ImageData src, Size dstSize, ScaleQuality quality)
        {
            if (src == null)
                throw new ArgumentNullException("src");
            int channels = src.BitsPerPixel / 8;
            var dst = new ImageData(dstSize.Width, dstSize.Height, src.Timestamp, src.BitsPerPixel, dstSize.Width * channels);
            Scale(src.Data, 0, src.Width, src.Height, src.Stride, dst.Data, 0, dst.Width, dst.Height, dst.Stride, channels, quality);
            return dst;
        }

        public bool ScaleBgrV(ImageData src, IReferencedImage dstImage, ScaleQuality quality)
        {
            return src != null && dstImage != null && src.BitsPerPixel == dstImage.BitPerPixel
                && ScaleInto(src, new Rectangle(0, 0, src.Width, src.Height), dstImage, quality);
        }

        /// <summary>The part of the picture that the rectangle (in fractions of its size) covers, scaled to the output picture.</summary>
        public bool ZoomRegion(IReferencedImage originalImage, IReferencedImage outImage, System.Windows.Rect relativeZoomRect)
        {
            if (originalImage == null || outImage == null || originalImage.BitPerPixel != outImage.BitPerPixel)
                return false;
            var src = ReadBytes(originalImage);
            if (src == null)
                return false;
            int w = originalImage.Size.Width, h = originalImage.Size.Height;
            int left = Clamp((int)Math.Round(relativeZoomRect.X * w), 0, w - 1);
            int top = Clamp((int)Math.Round(relativeZoomRect.Y * h), 0, h - 1);
            int right = Clamp((int)Math.Round((relativeZoomRect.X + relativeZoomRect.Width) * w), left + 1, w);
            int bottom = Clamp((int)Math.Round((relativeZoomRect.Y + relativeZoomRect.Height) * h), top + 1, h);
            return ScaleInto(new ImageData(w, h, src, originalImage.Timestamp, originalImage.BitPerPixel, originalImage.Stride),
                Rectangle.FromLTRB(left, top, right, bottom), outImage, ScaleQuality.Middle);
        }

        public ImageData ScaleImageWithLowQuality(ImageData originalImage, int w, int h)
        {
            return ScaleImage(originalImage, new Size(w, h), ScaleQuality.Low);
        }

        public ImageData ScaleImageWithLowQuality(ImageData originalImage, double scale)
        {
            if (originalImage == null)
                throw new ArgumentNullException("originalImage");
            return ScaleImage(originalImage, new Size(Math.Max(1, (int)Math.Round(originalImage.Width * scale)),
                Math.Max(1, (int)Math.Round(originalImage.Height * scale))), ScaleQuality.Low);
        }

        /// <summary>The region of the picture scaled into the output picture's bytes.</summary>
        private static bool ScaleInto(ImageData src, Rectangle region, IReferencedImage dstImage, ScaleQuality quality)
        {
            int channels = src.BitsPerPixel / 8;
            var dst = new byte[dstImage.Stride * dstImage.Size.Height];
            Scale(src.Data, region.Top * src.Stride + region.Left * channels, region.Width, region.Height, src.Stride,
                dst, 0, dstImage.Size.Width, dstImage.Size.Height, dstImage.Stride, channels, quality);
            return WriteBytes(dstImage, dst);
        }

        private static void Scale(byte[] src, int srcOffset, int srcW, int srcH, int srcStride, byte[] dst, int dstOffset, int dstW, int dstH,
            int dstStride, int channels, ScaleQuality quality)
        {
            if (srcW <= 0 || srcH <= 0 || dstW <= 0 || dstH <= 0)
                return;
            double xRatio = (double)srcW / dstW, yRatio = (double)srcH / dstH;
            for (int y = 0; y < dstH; y++)
            {
                int dstRow = dstOffset + y * dstStride;
                if (quality == ScaleQuality.Low)
                {
                    int srcRow = srcOffset + Math.Min(srcH - 1, (int)(y * yRatio)) * srcStride;
                    for (int x = 0; x < dstW; x++)
                        Buffer.BlockCopy(src, srcRow + Math.Min(srcW - 1, (int)(x * xRatio)) * channels, dst, dstRow + x * channels, channels);
                    continue;
                }
                // The centre of the output pixel in the source, between its four nearest pixels.
                double sy = Math.Max(0, (y + 0.5) * yRatio - 0.5);
                int y0 = Math.Min(srcH - 1, (int)sy), y1 = Math.Min(srcH - 1, y0 + 1);
                double fy = sy - y0;
                for (int x = 0; x < dstW; x++)
                {
                    double sx = Math.Max(0, (x + 0.5) * xRatio - 0.5);
                    int x0 = Math.Min(srcW - 1, (int)sx), x1 = Math.Min(srcW - 1, x0 + 1);
                    double fx = sx - x0;
                    for (int c = 0; c < channels; c++)
                    {
                        double top = src[srcOffset + y0 * srcStride + x0 * channels + c] * (1 - fx) + src[srcOffset + y0 * srcStride + x1 * channels + c] * fx;
                        double bottom = src[srcOffset + y1 * srcStride + x0 * channels + c] * (1 - fx) + src[srcOffset + y1 * srcStride + x1 * channels + c] * fx;
                        dst[dstRow + x * channels + c] = (byte)Math.Round(top * (1 - fy) + bottom * fy);
                    }
                }
            }
        }

        private static byte[] ReadBytes(IReferencedImage image)
        {
            int length = image.Stride * image.Size.Height;
            var referenced = image as ReferencedImage;
            var bytes = new byte[length];
            if (referenced != null && referenced.ReferencedBytes != null)
            {
                Buffer.BlockCopy(referenced.ReferencedBytes.Buffer, referenced.ReferencedBytes.Offset, bytes, 0, Math.Min(length, referenced.ReferencedBytes.Length));
                return bytes;
            }
            using (var unsafeBytes = image.TryGetUnsafeBytes())
            {
                if (unsafeBytes == null)
                    return null;
                Marshal.Copy(unsafeBytes.Ptr, bytes, 0, Math.Min(length, unsafeBytes.Length));
                return bytes;
            }
        }

        private static bool WriteBytes(IReferencedImage image, byte[] bytes)
        {
            var referenced = image as ReferencedImage;
            if (referenced != null && referenced.ReferencedBytes != null)
            {
                Buffer.BlockCopy(bytes, 0, referenced.ReferencedBytes.Buffer, referenced.ReferencedBytes.Offset, Math.Min(bytes.Length, referenced.ReferencedBytes.Length));
                return true;
            }
            using (var unsafeBytes = image.TryGetUnsafeBytes())
            {
                if (unsafeBytes == null)
                    return false;
                Marshal.Copy(bytes, 0, unsafeBytes.Ptr, Math.Min(bytes.Length, unsafeBytes.Length));
                return true;
            }
        }

        private static int Clamp(int value, int min, int max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
