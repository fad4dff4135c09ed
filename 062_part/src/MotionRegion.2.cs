/*
 * Pairs a motion map with X and Y coordinates and a bounding rectangle.
 */
using System.Drawing;

public struct MotionRegion
{
	public Gardalor.Analysis.MotionMap Map;
	public int X;
	public int Y;
	public Rectangle Bounds;
}
