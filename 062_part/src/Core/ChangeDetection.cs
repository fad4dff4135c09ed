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
}
