/*
 * Pairs a motion map with an X/Y offset and a rectangular area.
 */
using Gardalor.Analysis;
using System.Drawing;

public struct MotionSample
{
    public MotionMap MotionMap;

    public int OffsetX;

    public int OffsetY;

    public Rectangle Area;
}
