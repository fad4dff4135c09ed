using System;

/// <summary>
/// Settings of an object detector.
/// </summary>
public class DetectorSettings
{
    /// <summary>
    /// Step of the search window, in pixels of the searched frame.
    /// </summary>
    public double DetectionStep = 8;

    public bool UseTrueDetect;

    /// <summary>
    /// Quality of the frame scaling: 0 nearest pixel, 1 and above linear.
    /// </summary>
    public int ImageQualityIndex = 1;

    /// <summary>
    /// Expected object heights over the frame; null checks no size.
    /// </summary>
    public SearchWindow SearchWindow;

    /// <summary>
    /// How far a motion area is widened to each side, as a fraction of its width.
    /// </summary>
    public double ObjectStartWeightCoef = 0.9;

    /// <summary>
    /// How far a motion area is widened upwards and downwards, as fractions of its height.
    /// </summary>
    public double ObjectHeightStartWeightCoef = 0.25;

    public double ObjectHeightEndWeightCoef = 0.25;
}

/// <summary>
/// Perspective of a scene: the expected height of an object, as a fraction of the frame height,
/// when its bottom is at the top edge and at the bottom edge of the frame; linear in between.
/// </summary>
public class SearchWindow
{
    public double TopHeight;
    public double BottomHeight;

    public SearchWindow(double topHeight, double bottomHeight)
    {
        TopHeight = topHeight;
        BottomHeight = bottomHeight;
    }

    /// <summary>
    /// Expected height in pixels of an object whose bottom is at row bottom.
    /// </summary>
    public double ExpectedHeight(double bottom, int imageHeight)
    {
        double t = Math.Min(Math.Max(bottom / imageHeight, 0), 1);
        return (TopHeight + (BottomHeight - TopHeight) * t) * imageHeight;
    }
}

public static class ScanRangeChecker
{
    /// <summary>
    /// True when a box from row top, height high, fits the scene's perspective: its height lies
    /// between expected / minSizeRatio and expected / maxRatio, the expected height being taken at
    /// the box's bottom row. Without a search window every box fits.
    /// </summary>
    public static bool RectCondition(int top, int height, double maxRatio, int imageHeight, SearchWindow searchWindow, double minSizeRatio)
    {
        if (searchWindow == null)
            return true;
        double expected = searchWindow.ExpectedHeight(top + height, imageHeight);
        return height >= expected / minSizeRatio && height <= expected / maxRatio;
    }
}
