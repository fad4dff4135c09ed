/*
 * Cuts a detected face out of the archived video frame near a face event's time and returns it as
 * a resized image. GetFaceImage fetches the frame with the Near search direction and converts it
 * to a Bitmap. It then maps the event's fractional face box to a pixel rectangle clipped to the
 * frame and rescales that crop so its shorter side becomes 100 pixels. Any exception along the way
 * is logged and the result is null.
 */
using System;
using System.Drawing;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using FaceRecognition;
using FaceRecognition.Events;

internal static class FaceImageHelper
{
    /// <summary>
    /// Target length in pixels for the shorter side of the crop produced by GetFaceImageOnFrame.
    /// </summary>
    private const double _voFaceQualityMinHeight = 100;
    private const double _voFaceQualityMinWidth = 100;

    public static ImageData GetFaceImage(
        this IArchiveEventsReader archiveReader,
        FaceDetectedNotifyEvent faceEvent,
        Guid channelId)
    {
        ImageData faceImage = null;
        // If the archive has no frame, GetImageFromArchive returns null and GetFaceArea throws on
        // it; the catch turns that, and any other failure, into a logged exception and a null
        // return.
        try
        {
            var originalFrame = GetImageFromArchive(archiveReader, faceEvent, channelId);
            var faceAreaOnFrame = GetFaceArea(originalFrame, faceEvent);
            faceImage = ImageStampService.ToSizedImageData(GetFaceImageOnFrame(originalFrame, faceAreaOnFrame), default(DateTime));
        }
        catch (Exception ex)
        {
            LogManager.LogException(ex, "Failed to get face image");
        }

        return faceImage;
    }

    private static Bitmap GetImageFromArchive(IArchiveEventsReader archiveReader, RawEvent faceEvent, Guid channelId)
    {
        // Searches with the Near direction; the archive's frame time is preferred and the event
        // time is the fallback when it is null.
        var found = archiveReader.FindVideoFrameNearest(
            channelId,
            faceEvent.EventTime,
            out int width,
            out int height,
            out int rotation,
            out int format,
            out byte[] data,
            out DateTime? frameTimeUTC,
            ArchiveFrameSearchDirection.Near);

        if (!found)
        {
            return null;
        }

        return ImageDataProcessor.ToBitmap(new ImageData(
            width,
            height,
            data,
            frameTimeUTC ?? faceEvent.EventTime,
            format,
            rotation));
    }

    private static Rectangle GetFaceArea(Image originalFrame, FaceDetectedNotifyEvent faceEvent)
    {
        // Fractions are multiplied by frame size and truncated: FaceTop 0.25 and FaceHeight 0.9 on
        // a 480-pixel-high frame give Y 120 and Height 432.
        var coordinates = new Rectangle
        {
            X = (int)(faceEvent.FaceLeft * originalFrame.Width),
            Y = (int)(faceEvent.FaceTop * originalFrame.Height),
            Width = (int)(faceEvent.FaceWidth * originalFrame.Width),
            Height = (int)(faceEvent.FaceHeight * originalFrame.Height),
        };

        if (coordinates.X < 0)
        {
            coordinates.X = 0;
        }

        if (coordinates.Y < 0)
        {
            coordinates.Y = 0;
        }

        if (coordinates.X + coordinates.Width > originalFrame.Width)
        {
            coordinates.Width = originalFrame.Width - coordinates.X;
        }

        // With the numbers above 120 + 432 = 552 exceeds 480, so Height is cut to 360; the
        // negative-coordinate checks above do not shrink Width or Height.
        if (coordinates.Y + coordinates.Height > originalFrame.Height)
        {
            coordinates.Height = originalFrame.Height - coordinates.Y;
        }

        return coordinates;
    }

    private static Bitmap GetFaceImageOnFrame(Image frame, Rectangle rectangle)
    {
        // The larger ratio is the scale factor, keeping the aspect ratio while the shorter side
        // becomes 100: a 40x60 crop gives 2.5 and about 1.67, factor 2.5, output 100x150; crops
        // larger on both sides are shrunk.
        var widthAspect = _voFaceQualityMinWidth / rectangle.Width;
        var heightAspect = _voFaceQualityMinHeight / rectangle.Height;
        double aspect = widthAspect > heightAspect ? widthAspect : heightAspect;

        int imageWidth = (int)(rectangle.Width * aspect);
        int imageHeight = (int)(rectangle.Height * aspect);
        var faceImage = new Bitmap(imageWidth, imageHeight);

        using (var graphics = Graphics.FromImage(faceImage))
        {
            graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            // The destination covers the whole new bitmap, so the clipped face rectangle of the
            // frame is stretched to fill it.
            var faceRect = new Rectangle(0, 0, faceImage.Width, faceImage.Height);
            graphics.DrawImage(frame, faceRect, rectangle, GraphicsUnit.Pixel);
        }

        return faceImage;
    }
}
