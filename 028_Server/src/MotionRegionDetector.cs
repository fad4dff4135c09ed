/*
 * Turns each frame into a list of moving regions. The frame is shrunk to a thumbnail size fixed on
 * the first frame, and pixels outside the enabled mask are blanked. The motion filter then runs on
 * it with the motion map, and the resulting clusters are scaled back to frame coordinates with
 * bounds relative to the frame size. Configure must run before DetectRegions, which uses the
 * cropper, mask and filter it stores.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Services;

/// <summary>
/// Finds initial bounding boxes based on the motion mask image
/// </summary>
internal sealed class MotionRegionDetector : IDisposable
{
    private readonly IMotionFilter _motionFilter;

    private ImageCropper _imageCropper;

    /// <summary>
    /// Size of the scaled frame, computed on the first frame
    /// </summary>
    private Size _scaledSize;

    private double _thumbnailRatio;

    private byte[,] _enabledPixels;

    private bool _isAllAreaEnabled;

    public MotionRegionDetector()
    {
        _motionFilter = new MotionFilter();
    }

    public void Configure(Extents area, ImageCropper imageCropper, byte[,] enabledPixels, bool isAllAreaEnabled)
    {
        _imageCropper = imageCropper;
        // The thumbnail ratio is taken from the area's left edge and later passed to
        // ComputeThumbnailSize.
        _thumbnailRatio = area.Left;
        // Resetting to zero makes the next DetectRegions call compute the thumbnail size again.
        _scaledSize = new Size(0, 0);
        _enabledPixels = enabledPixels;
        _isAllAreaEnabled = isAllAreaEnabled;
        // Both bounds are the area values times 1.25, clamped to 0 and 1. A Left of 0.5 gives
        // 0.625, and a Top of 0.9 gives 1.125, which is clamped to 1.
        var options = new ScaleOptions
        {
            LowerBound = Math.Max(0f, (float)(area.Left * 1.25)),
            UpperBound = Math.Min(1f, (float)(area.Top * 1.25)),
            Quality = ScaleQuality.High
        };
        _motionFilter.Configure(options);
    }

    public void Dispose()
    {
        ((IDisposable)_motionFilter).Dispose();
    }

    public IReadOnlyList<TrackedRegion> DetectRegions(ImageData image, MotionMap motionMap)
    {
        if (_scaledSize.Width == 0)
        {
            _scaledSize = _imageCropper.ComputeThumbnailSize(image.Width, image.Height, _thumbnailRatio);
        }

        var scaledImage = PrepareImage(image);
        ImageData filteredImage;
        var regions = RegionClusterer.FindRegions(_motionFilter.Process(scaledImage, motionMap, out filteredImage), true);
        // A 1920 pixel wide frame filtered at 480 pixels gives a scale of 4, so a region at X 10
        // moves to X 40. Only the width ratio is used, so the same factor also scales the vertical
        // values.
        var scale = (double)image.Width / filteredImage.Width;
        var trackedRegions = new List<TrackedRegion>();
        foreach (var region in regions)
        {
            var trackedRegion = ToTrackedRegion(image, region, scale);
            trackedRegions.Add(trackedRegion);
        }

        return trackedRegions;
    }

    /// <summary>
    /// Scales the image down and blanks the disabled pixels
    /// </summary>
    private ImageData PrepareImage(ImageData image)
    {
        var scaledImage = _imageCropper.ScaleImageLowQuality(image, _scaledSize.Width, _scaledSize.Height);
        if (_isAllAreaEnabled)
        {
            return scaledImage;
        }

        var bounds = new Rectangle(0, 0, scaledImage.Width, scaledImage.Height);
        // GetLength(1) is the mask's column count, so a 480 pixel thumbnail over a 120 column mask
        // gives 4 pixels per mask cell.
        var maskScale = (double)scaledImage.Width / _enabledPixels.GetLength(1);
        _imageCropper.ApplyMask(scaledImage, bounds, _enabledPixels, maskScale);
        return scaledImage;
    }

    /// <summary>
    /// Scales the region back to the source image and adds its relative bounds
    /// </summary>
    private static TrackedRegion ToTrackedRegion(ImageData image, DetectionRegion region, double scale)
    {
        var x = region.Bounds.X * scale;
        var y = region.Bounds.Y * scale;
        var width = region.Bounds.Width * scale;
        var height = region.Bounds.Height * scale;
        // The region's own bounds are replaced in place, and the int casts truncate the fractional
        // pixels.
        region.Bounds = new Rectangle((int)x, (int)y, (int)width, (int)height);
        // A left of 40 in a 1920 wide frame gives about 0.021.
        var relativeX = (double)region.GetLeft() / image.Width;
        var relativeY = (double)region.GetTop() / image.Height;
        var relativeWidth = (double)region.GetWidth() / image.Width;
        var relativeHeight = (double)region.GetHeight() / image.Height;
        return new TrackedRegion(new System.Windows.Rect(relativeX, relativeY, relativeWidth, relativeHeight), region);
    }
}
