/*
 * Crops the recognized plate out of an archived video frame and scales it into a small image for a
 * report or display. ExtractPlateImage runs three steps in order. It fetches the first archived
 * frame at or after the event time, turns the event's relative plate bounds into a padded pixel
 * rectangle clamped to the frame, and draws that region into a new bitmap sized to about 150×50.
 * Any exception along the way is logged and gives a null result instead of reaching the caller.
 */
using System;
using System.Drawing;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using AutoVPRSPlugin;
using PlateRecognition.Common;

sealed class PlateImageExtractor
{
    /// <summary>
    /// Target size of the crop; ResizePlateImage scales so neither side ends up smaller than these.
    /// </summary>
    const double desiredWidth = 150d;
    const double desiredHeight = 50d;

    public static ImageData ExtractPlateImage(IArchiveEventsReader archiveReader,
        PlateRecognizedEvent plateEvent, Guid channelId)
    {
        ImageData retval = null;
        try
        {
            using (var plateImageInArchive = GetImageFromArchive(archiveReader, plateEvent, channelId))
            {
                var mid = GetPlateRectangle(plateImageInArchive, plateEvent);
                // The source frame is still undisposed here because DrawImage reads from it, so
                // the nesting of the using blocks matters.
                using (var resizedPlateImage = ResizePlateImage(plateImageInArchive, mid))
                {
                    retval = ImageStampService.ToSizedImageData(resizedPlateImage, default(DateTime));
                }
            }
        }
        catch (Exception e)
        {
            PlateRecognitionCommon.Logger.LogException(e, "Failed to get plate image");
        }

        return retval;
    }

    static Bitmap GetImageFromArchive(IArchiveEventsReader archiveReader, RawEvent plateEvent, Guid channelId)
    {
        // The search direction asks for a frame at or after the event time. Returning null here
        // makes GetPlateRectangle throw, and ExtractPlateImage's catch then logs that and returns
        // null.
        if (!archiveReader.FindVideoFrameNearest(channelId, plateEvent.EventTime,
            out int width, out int height, out int pixelFormat, out int channels, out var imageData, out var foundTime, ArchiveFrameSearchDirection.Greater))
        {
            return null;
        }


        // Falls back to the event time when the archive reports no frame time.
        var frameTime = foundTime ?? plateEvent.EventTime;
        return ImageDataProcessor.ToBitmap(
            new ImageData(width, height, imageData, frameTime, channels, pixelFormat));
    }

    static Rectangle GetPlateRectangle(Image image, PlateRecognizedEvent plateEvent)
    {
        // Treats L, T, R and B as fractions of the frame size and pads 10 px on every side. For
        // example, L=0.25, R=0.5 on an 800 px frame gives X=190 and Width=220.
        var plateMBR = new Rectangle
        {
            X = (int)(plateEvent.L * image.Width - 10),
            Y = (int)(plateEvent.T * image.Height - 10),
            Width = (int)((plateEvent.R - plateEvent.L) * image.Width + 20),
            Height = (int)((plateEvent.B - plateEvent.T) * image.Height + 20)
        };

        // Clamps the padded box to the frame. Only the size is trimmed at the far edges, so the
        // crop stays inside the image.
        if (plateMBR.X < 0)
            plateMBR.X = 0;
        if (plateMBR.Y < 0)
            plateMBR.Y = 0;
        if (plateMBR.X + plateMBR.Width > image.Width)
            plateMBR.Width = image.Width - plateMBR.X;
        if (plateMBR.Y + plateMBR.Height > image.Height)
            plateMBR.Height = image.Height - plateMBR.Y;

        return plateMBR;
    }

    static Bitmap ResizePlateImage(Image image, Rectangle plateRect)
    {
        // Takes the larger of the two ratios, which keeps the aspect ratio. For example, a 300×60
        // crop gives ratios of 0.5 and 0.833, so the output is 250×50.
        var scale = desiredWidth / plateRect.Width > desiredHeight / plateRect.Height
            ? desiredWidth / plateRect.Width
            : desiredHeight / plateRect.Height;

        var width = (int)(plateRect.Width * scale);
        var height = (int)(plateRect.Height * scale);

        var resizedImage = new Bitmap(width, height);
        using (var graphics = Graphics.FromImage(resizedImage))
        {
            // SourceCopy overwrites the target pixels instead of blending them with the empty
            // bitmap.
            graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            var dRect = new Rectangle(0, 0, resizedImage.Width, resizedImage.Height);
            graphics.DrawImage(image, dRect, plateRect, GraphicsUnit.Pixel);
        }

        return resizedImage;
    }
}
