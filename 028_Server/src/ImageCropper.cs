/*
 * Works on packed 24-bit images at three bytes per pixel. CreatePatternImage copies a
 * sub-rectangle row by row with block copies. ApplyMask blacks out the pixels whose scaled mask
 * cell is zero. ComputeThumbnailSize picks a target size, which the two scaling methods then pass
 * to the injected resizer with low quality.
 */
using Gardalor;
using Gardalor.Services;
using System;
using System.Drawing;

/// <summary>
/// Для всяких полезностей для склейки из 4-х кусочно формата 3 канала формата 8бит на пиксел
/// </summary>
internal sealed class ImageCropper
{
    internal const string CropTag = "rI";

    private readonly IImageResizer _imageResizer;

    public ImageCropper(IImageResizer imageResizer)
    {
        this._imageResizer = imageResizer;
    }

    /// <summary>
    /// Создаёт изображение с наружностью человека в области поиска для отладки
    /// </summary>
    /// <param name="source">Исходное изображение</param>
    /// <param name="boundingBox">Область объекта</param>
    public ImageData CreatePatternImage(ImageData source, Rectangle boundingBox, double offsetRelativeTop, double converageRelativeWidth, double converageRelativeHight)
    {
        // With box (100,50,200,300) and factors 0, 0.2, 0.4: left = 100 + 0.2*200*0.5 = 120, top =
        // 50, width = 160, height = 120.
        int offsetLeft = (int)(boundingBox.Left + converageRelativeWidth * boundingBox.Width * 0.5);
        int offsetTop = Math.Max(0, (int)(boundingBox.Top - boundingBox.Height * offsetRelativeTop));

        int width = (int)(boundingBox.Width * (1.0 - converageRelativeWidth));
        int height = (int)(boundingBox.Height * converageRelativeHight);

        // The target's timestamp is DateTime.MinValue, so the crop carries no capture time of its
        // own.
        var target = new ImageData(width, height, DateTime.MinValue, 24, 0);
        try
        {
            int widthWrkByte = width * 3;
            int endI = offsetTop + height;

            for (int j2 = offsetTop, i2 = 0; j2 < endI; j2++, i2++)
            {
                // Source rows are addressed as Width*3 bytes with no padding, so the source must
                // be tightly packed.
                int srcIndex = (j2 * source.Width + offsetLeft) * 3;
                int tgtIndex = (i2 * width) * 3;
                System.Buffer.BlockCopy(source.Data, srcIndex, target.Data, tgtIndex, widthWrkByte);
            }
        }
        catch (Exception ex)
        {
            // When a copy runs past either buffer, the error is logged and the partly filled
            // target is still returned.
            AppLogger.GetLogger()?.LogException(ex, "Error in HardHatDetection.Server.Utils.CreatePatternImage");
        }

        return target;
    }

    public Size ComputeThumbnailSize(int width, int height, double ratioRate)
    {
        // Example: 1920x1080 with ratioRate 0.5 gives a height of 190 and a width of 1920*190/1080
        // = 337. The minimum size computed below is 711x400, which replaces it.
        int newHeight = (int)(95 / ratioRate);
        int newWidth = (int)((double)width * newHeight / height);
        Size result = new Size(newWidth, newHeight);

        if (newHeight > height)
        {
            result = new Size(width, height);
        }

        Size minSize = ComputeMinimumSize(new Size(width, height));

        if (newHeight < minSize.Height || newWidth < minSize.Width)
        {
            result = minSize;
        }

        return result;
    }

    /// <summary>
    /// Scales the size by the smaller of width/550 and height/400, so the result covers 550x400
    /// with one side exact. 1920x1080 gives ratios 3.49 and 2.7, hence 711x400.
    /// </summary>
    private static Size ComputeMinimumSize(Size s)
    {
        double ratioSize1W = s.Width / (double)550;
        double ratioSize1H = s.Height / (double)400;

        double minRatio = Math.Min(ratioSize1W, ratioSize1H);

        int correctH = (int)(s.Height / minRatio);
        int correctW = (int)(s.Width / minRatio);

        Size minSize = new Size(correctW, correctH);

        // An image shorter than the computed height is returned at its own size, so the minimum
        // never enlarges it.
        if (correctH > s.Height)
        {
            minSize = s;
        }

        return minSize;
    }

    public ImageData ScaleImageLowQuality(ImageData source, int newWidth, int newHeight)
    {
        return _imageResizer.ScaleImageWithLowQuality(source, newWidth, newHeight);
    }

    /// <summary>
    /// Затереть черным пикселы области, для которых значение маски равно нулю
    /// </summary>
    /// <param name="image">Изображение</param>
    /// <param name="region">Область</param>
    /// <param name="mask">Маска</param>
    /// <param name="scale">Масштаб маски</param>
    public void ApplyMask(ImageData image, Rectangle region, byte[,] mask, double scale)
    {
        int maskHeight = mask.GetLength(0);
        int maskWidth = mask.GetLength(1);
        int stride = image.Stride;

        for (int j = region.Y; j < region.Y + region.Height; j++)
        {
            // The row offset is relative to region.Y and columns start at byte 0, so the image is
            // expected to be region-sized. The mask, however, is indexed with absolute
            // coordinates.
            int lineIndex = stride * (j - region.Y);

            for (int i = region.X; i < region.X + region.Width; i++)
            {
                // Mask coordinates are the pixel position divided by scale and clamped to the last
                // row or column; with scale 2, pixel (101,41) reads mask[20,50].
                int y = (int)(j / scale) < maskHeight ? (int)(j / scale) : maskHeight - 1;
                int x = (int)(i / scale) < maskWidth ? (int)(i / scale) : maskWidth - 1;

                if (mask[y, x] == 0)
                {
                    image.Data[lineIndex] = 0;
                    image.Data[lineIndex + 1] = 0;
                    image.Data[lineIndex + 2] = 0;
                }

                lineIndex += 3;
            }
        }
    }

    public ImageData ScaleImageTo(ImageData source, int newWidth, int newHeight)
    {
        // Unlike ScaleImageLowQuality, this goes through the resizer's general ScaleImage call,
        // passing ScaleQuality.Low.
        return _imageResizer.ScaleImage(source, new Size(newWidth, newHeight), ScaleQuality.Low);
    }
}
