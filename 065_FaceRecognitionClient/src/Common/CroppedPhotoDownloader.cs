using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gardalor;
using Gardalor.Archiving;

namespace FaceRecognition.Client.Common
{
    /// <summary>
    /// Cuts a face out of the archive frame nearest a time; stands a plain picture in when the
    /// archive has no frame there.
    /// </summary>
    internal class CroppedPhotoDownloader
    {
        public static CroppedPhotoDownloader Instance { get; } = new CroppedPhotoDownloader();

        /// <summary>The face part of the frame (24 or 32 bits a pixel), or null when there is no frame.</summary>
        public Task<BitmapFrame> FindCroppedPhotoAsync(IPluginClientToolSet pluginToolSet, Guid srcId, DateTime time, CropRect cropRect)
        {
            return Task.Run(() =>
            {
                if (!pluginToolSet.ArchiveEventsReader.FindVideoFrameNearest(srcId, time, out int width, out int height, out int stride,
                        out int format, out byte[] bytes, out DateTime? _, ArchiveFrameSearchDirection.Near) || bytes == null)
                {
                    return null;
                }

                var pixelFormat = format == 32 ? PixelFormats.Bgr32 : PixelFormats.Bgr24;
                var frame = BitmapSource.Create(width, height, 96, 96, pixelFormat, null, bytes, stride);
                var area = new Int32Rect((int)(cropRect.Left * width), (int)(cropRect.Top * height), 0, 0);
                area.X = Math.Max(0, Math.Min(area.X, width - 1));
                area.Y = Math.Max(0, Math.Min(area.Y, height - 1));
                area.Width = Math.Max(1, Math.Min((int)(cropRect.Width * width), width - area.X));
                area.Height = Math.Max(1, Math.Min((int)(cropRect.Height * height), height - area.Y));
                var face = BitmapFrame.Create(new CroppedBitmap(frame, area));
                face.Freeze();
                return face;
            });
        }

        /// <summary>A square (of the item's height, else 100 pixels) with a question mark.</summary>
        public BitmapFrame GetNoArchivePhoto(bool useDarkText, double itemHeight)
        {
            int side = itemHeight > 1 ? (int)itemHeight : 100;
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(useDarkText ? Brushes.Gainsboro : Brushes.DimGray, null, new Rect(0, 0, side, side));
                var questionMark = new FormattedText("?", System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                    new Typeface("Open Sans"), side / 2.0, useDarkText ? Brushes.Black : Brushes.White, 1.0);
                context.DrawText(questionMark, new Point((side - questionMark.Width) / 2, (side - questionMark.Height) / 2));
            }

            var bitmap = new RenderTargetBitmap(side, side, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var photo = BitmapFrame.Create(bitmap);
            photo.Freeze();
            return photo;
        }
    }
}
