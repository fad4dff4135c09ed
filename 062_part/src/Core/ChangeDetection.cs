using System;

/// <summary>
/// A pixel whose surroundings stay of one colour up to Scale (the radius of the window), with
/// the mean colour of that window.
/// </summary>
public class Detection2
{
    public byte Channel1;
    public byte Channel2;
    public byte Channel3;
    public int X;
    public int Y;
    public int Scale;
}

public static class ColorMath
{
    /// <summary>
    /// Euclidean distance of two colours given channel by channel.
    /// </summary>
    public static double Distance(byte a1, byte a2, byte a3, byte b1, byte b2, byte b3)
    {
        double d1 = a1 - b1, d2 = a2 - b2, d3 = a3 - b3;
        return Math.Sqrt(d1 * d1 + d2 * d2 + d3 * d3);
    }

    /// <summary>
    /// Hue (degrees, 0..360), saturation and lightness (0..1) of a colour given as red, green and blue (0..255).
    /// </summary>
    public static void ConvertRGBtoHSL(double r, double g, double b, ref double h, ref double s, ref double l)
    {
        r /= 255; g /= 255; b /= 255;
        double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), d = max - min;
        l = (max + min) / 2;
        s = d == 0 ? 0 : d / (1 - Math.Abs(2 * l - 1));
        if (d == 0) h = 0;
        else if (max == r) h = 60 * (((g - b) / d + 6) % 6);
        else if (max == g) h = 60 * ((b - r) / d + 2);
        else h = 60 * ((r - g) / d + 4);
    }

    /// <summary>
    /// Distance of two HSL colours: hue taken round the circle (scaled to 0..1, weighted by the saturation of
    /// the two, since hue means little in greys), saturation and lightness as they are.
    /// </summary>
    public static double ColorDifference(double h1, double s1, double l1, double h2, double s2, double l2)
    {
        double dh = Math.Abs(h1 - h2) % 360;
        dh = Math.Min(dh, 360 - dh) / 180 * Math.Min(s1, s2);
        return Math.Sqrt(dh * dh + (s1 - s2) * (s1 - s2) + (l1 - l2) * (l1 - l2));
    }
}
