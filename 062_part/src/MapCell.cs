/*
 * Refers to one row and column cell of a motion map together with its bounding rectangle.
 */
using Gardalor.Analysis;
public struct MapCell
{
	public MotionMap Map;
	public int Row;
	public int Column;
	public System.Drawing.Rectangle Bounds;
}
