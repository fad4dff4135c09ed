using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using HeatMaps.Logic;

/// <summary>
/// Colours a motion-activity field by a colour scheme on a linear, logarithmic or exponential scale. A pixel at
/// or below the threshold stays transparent; the others are drawn with the given opacity.
/// </summary>
[Serializable]
public class HeatMapImageGenerator : ActivityImageGenerator
{
    /// <summary>Degree of the exponential scale's curve.</summary>
    private const double ExponentialDegree = 2.0;

    private double _opacity;
    private double _threshold;

    public ImageColorScheme Palette { get; private set; }
    public Scale ScaleType { get; private set; }

    public HeatMapImageGenerator(ImageColorScheme palette, Scale scaleType, double opacity, double threshold)
    {
        SetSettings(palette, scaleType, opacity, threshold);
    }

    /// <summary>All values drawn, fully opaque (the legend's scale).</summary>
    public HeatMapImageGenerator(ImageColorScheme palette, Scale scaleType) : this(palette, scaleType, 1, -1)
    {
    }

    public void SetSettings(ImageColorScheme palette, Scale scaleType, double opacity, double threshold)
    {
        Palette = palette;
        ScaleType = scaleType;
        _opacity = opacity;
        _threshold = threshold;
    }

    public override Bitmap RenderMotionActivity(MotionActivity<double> activity, bool normalize)
    {
        if (activity == null || activity.Field == null || activity.Width <= 0 || activity.Height <= 0)
            return null;
        double max = 1;
        if (normalize)
        {
            max = 0;
            foreach (var value in activity.Field)
                max = Math.Max(max, value);
            if (max <= 0)
                max = 1;
        }
        byte[] red, green, blue;
        GetColourStops(Palette, out red, out green, out blue);
        IByteTransform transform = CreateTransform(ScaleType);
        var alpha = (byte)Math.Round(255 * Math.Min(1, Math.Max(0, _opacity)));
        var pixels = new int[activity.Width * activity.Height];
        for (var i = 0; i < pixels.Length; i++)
        {
            var value = Math.Min(1, Math.Max(0, activity.Field[i] / max));
            if (value <= _threshold)
                continue;
            pixels[i] = (alpha << 24) | (transform.Transform(red, value) << 16)
                        | (transform.Transform(green, value) << 8) | transform.Transform(blue, value);
        }
        var bitmap = new Bitmap(activity.Width, activity.Height, PixelFormat.Format32bppArgb);
        var data = bitmap.LockBits(new Rectangle(0, 0, activity.Width, activity.Height), ImageLockMode.WriteOnly,
            PixelFormat.Format32bppArgb);
        for (var y = 0; y < activity.Height; y++)
            Marshal.Copy(pixels, y * activity.Width, data.Scan0 + y * data.Stride, activity.Width);
        bitmap.UnlockBits(data);
        return bitmap;
    }

    private static IByteTransform CreateTransform(Scale scaleType)
    {
        switch (scaleType)
        {
            case Scale.Logarithmic:
                return new LogCurveMapper();
            case Scale.Exponential:
                return new PowerCurveMapper(ExponentialDegree);
            default:
                return new LinearFilter();
        }
    }

    /// <summary>The red, green and blue values of the scheme's colours, from no activity to the most.</summary>
    private static void GetColourStops(ImageColorScheme palette, out byte[] red, out byte[] green, out byte[] blue)
    {
        switch (palette)
        {
            case ImageColorScheme.BlueRed:
                red = new byte[] { 0, 255 };
                green = new byte[] { 0, 0 };
                blue = new byte[] { 255, 0 };
                break;
            case ImageColorScheme.VioletYellow:
                red = new byte[] { 128, 255 };
                green = new byte[] { 0, 255 };
                blue = new byte[] { 255, 0 };
                break;
            default:
                red = new byte[] { 0, 0, 255, 255 };
                green = new byte[] { 0, 255, 255, 0 };
                blue = new byte[] { 255, 0, 0, 0 };
                break;
        }
    }
}
