using System;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Ltv.Gorizont.Sdk.PlugIns.Math.Metrics.Grayscale;

/// <summary>
/// The managed fire detector: a pixel is fire when it has the colour of flame (RgbFireRule), lies inside a patch of
/// such pixels, is not too dark, and flickers from frame to frame or moves. The frame is on fire when the fire
/// pixels cover more than a given share of it.
/// </summary>
public class ThresholdFireClassifier : IMotionAnalyzer
{
    private readonly FireRule rule = new RgbFireRule();
    private readonly double fireThreshold;
    private readonly double minAreaShare;
    private readonly double minFlicker;
    private readonly double minLightness;
    private readonly double minPatchScore;

    /// <param name="fireThreshold">Score of a pixel (0..1) from which it counts as fire.</param>
    /// <param name="minAreaShare">Share of the frame that fire must exceed.</param>
    /// <param name="minFlicker">Change of grey level between two frames that counts as flicker (0: none needed).</param>
    /// <param name="minLightness">L* below which a flame-coloured pixel is too dark to be flame.</param>
    /// <param name="minPatchScore">Sum of the flame-colour scores of a pixel's 3x3 neighbourhood (at most 9) needed.</param>
    public ThresholdFireClassifier(double fireThreshold, double minAreaShare, double minFlicker, double minLightness, double minPatchScore)
    {
        this.fireThreshold = fireThreshold;
        this.minAreaShare = minAreaShare;
        this.minFlicker = minFlicker;
        this.minLightness = minLightness;
        this.minPatchScore = minPatchScore;
    }

    public bool IsInBounds(int mapWidth, int mapHeight)
    {
        return mapWidth > 0 && mapHeight > 0;
    }

    /// <summary>Flame-colour score of each pixel.</summary>
    public unsafe ChannelMap GetRegionValue(ImageBuffer point)
    {
        var map = new ChannelMap(point.Width, point.Height);
        for (int y = 0; y < point.Height; y++)
        {
            byte* row = point.Data + y * point.Stride;
            for (int x = 0; x < point.Width; x++)
                map.Values[y * point.Width + x] = rule.GetFireScore(row[3 * x + 2], row[3 * x + 1], row[3 * x]);
        }
        return map;
    }

    /// <summary>Sum of the flame-colour scores of each pixel's 3x3 neighbourhood.</summary>
    public ChannelMap SetRegionValue(ImageBuffer currentPoint, ChannelMap colors)
    {
        var map = new ChannelMap(colors.Width, colors.Height);
        for (int y = 0; y < colors.Height; y++)
            for (int x = 0; x < colors.Width; x++)
            {
                double sum = 0;
                for (int dy = -1; dy <= 1; dy++)
                    for (int dx = -1; dx <= 1; dx++)
                    {
                        int xx = x + dx, yy = y + dy;
                        if (xx >= 0 && yy >= 0 && xx < colors.Width && yy < colors.Height)
                            sum += colors.Values[yy * colors.Width + xx];
                    }
                map.Values[y * colors.Width + x] = sum;
            }
        return map;
    }

    /// <summary>Lightness (L*) of the flame-coloured pixels, 0 elsewhere.</summary>
    public unsafe ChannelMap MergeRegionValue(ImageBuffer current, ChannelMap colors)
    {
        var map = new ChannelMap(current.Width, current.Height);
        for (int y = 0; y < current.Height; y++)
        {
            byte* row = current.Data + y * current.Stride;
            for (int x = 0; x < current.Width; x++)
            {
                if (colors.Values[y * current.Width + x] <= 0)
                    continue;
                ColorConverter.Convert(row[3 * x], row[3 * x + 1], row[3 * x + 2], out double lightness, out _, out _);
                map.Values[y * current.Width + x] = lightness;
            }
        }
        return map;
    }

    /// <summary>1 where the motion map shows motion, in the map's own cells; null without a map.</summary>
    public ChannelMap FromMotionMap(MotionMap mapOfMotion)
    {
        if (mapOfMotion?.motionObjectMap == null)
            return null;
        var map = new ChannelMap(mapOfMotion.Width, mapOfMotion.Height);
        for (int y = 0; y < map.Height; y++)
            for (int x = 0; x < map.Width; x++)
                map.Values[y * map.Width + x] = mapOfMotion.motionObjectMap[y, x] != 0 ? 1 : 0;
        return map;
    }

    /// <summary>
    /// Change of grey level since the previous frame at the pixels that are flame-coloured in either frame; all 0
    /// for the first frame or a frame of another size.
    /// </summary>
    public ChannelMap ComputeColorMap(ImageData previous, ChannelMap previousColors, ImageData current, ChannelMap currentColors)
    {
        var map = new ChannelMap(current.Width, current.Height);
        if (previous == null || previous.Width != current.Width || previous.Height != current.Height)
            return map;
        for (int y = 0; y < current.Height; y++)
            for (int x = 0; x < current.Width; x++)
            {
                int i = y * current.Width + x;
                if (currentColors.Values[i] <= 0 && previousColors.Values[i] <= 0)
                    continue;
                map.Values[i] = Math.Abs(Gray(current, x, y) - Gray(previous, x, y));
            }
        return map;
    }

    /// <summary>
    /// Fire score of each pixel: its flame-colour score where all the other tests pass, else 0. The motion map is
    /// stretched over the frame.
    /// </summary>
    public ChannelMap ApplyRegion(ImageBuffer point, ChannelMap colors, ChannelMap patches, ChannelMap lightness, ChannelMap changes, ChannelMap motion)
    {
        var map = new ChannelMap(colors.Width, colors.Height);
        for (int y = 0; y < map.Height; y++)
            for (int x = 0; x < map.Width; x++)
            {
                int i = y * map.Width + x;
                bool moving = motion != null && motion.Values[(y * motion.Height / map.Height) * motion.Width + x * motion.Width / map.Width] > 0;
                if (patches.Values[i] >= minPatchScore && lightness.Values[i] >= minLightness && (changes.Values[i] >= minFlicker || moving))
                    map.Values[i] = colors.Values[i];
            }
        return map;
    }

    /// <summary>Bounding box of the fire pixels, in pixels; empty when there are none.</summary>
    public Int32Rect GetRect(ChannelMap fire)
    {
        int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
        for (int y = 0; y < fire.Height; y++)
            for (int x = 0; x < fire.Width; x++)
            {
                if (fire.Values[y * fire.Width + x] < fireThreshold)
                    continue;
                minX = Math.Min(minX, x);
                minY = Math.Min(minY, y);
                maxX = Math.Max(maxX, x);
                maxY = Math.Max(maxY, y);
            }
        return maxX < 0 ? Int32Rect.Empty : new Int32Rect(minX, minY, maxX - minX + 1, maxY - minY + 1);
    }

    public bool IsActive(ChannelMap fire)
    {
        int count = 0;
        foreach (double value in fire.Values)
            if (value >= fireThreshold)
                count++;
        return count > 0 && (double)count / fire.Values.Length > minAreaShare;
    }

    private static double Gray(ImageData image, int x, int y)
    {
        int i = y * image.Stride + x * 3;
        return 0.114 * image.Data[i] + 0.587 * image.Data[i + 1] + 0.299 * image.Data[i + 2];
    }
}

/// <summary>
/// The fire detector of the fast alarm: flame colour, patch and lightness alone; no flicker or motion is waited for.
/// </summary>
public class FireClassifierStub : ThresholdFireClassifier
{
    public FireClassifierStub() : base(0.6, 1e-06, 0.0, 10.0, 8.1)
    {
    }
}
