/*
 * Describes one motion map region by its id, area and bounding rectangle.
 */
using Gardalor.Analysis;
using System.Drawing;
using System.Runtime.CompilerServices;

public struct MotionRegion
	{
		public MotionMap Map;

		public int Id;

		public int Area;

		public Rectangle Bounds;
	}
