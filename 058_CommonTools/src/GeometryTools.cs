/*
 * Plane geometry tests on WPF points: whether two segments cross, with the sign of the crossing,
 * and whether a point lies inside a polygon by even-odd ray casting. GetIntersectionDirection
 * returns 0 when the segments miss. Otherwise it returns ±1 from the cross product of the two
 * segments' directions.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public static class GeometryTools
{
	public static int GetIntersectionDirection(Point firstStart, Point firstEnd, Point secondStart, Point secondEnd)
	{
		int result;
		if (GeometryTools.AreBoundsDisjoint(firstStart, firstEnd, secondStart, secondEnd))
		{
			result = 0;
		}
		else if (!GeometryTools.IsStraddling(firstStart, firstEnd, secondStart, secondEnd) || !GeometryTools.IsStraddling(secondStart, secondEnd, firstStart, firstEnd))
		{
			result = 0;
		}
		else
		{
			Vector firstDirection = firstEnd - firstStart;
			Vector secondDirection = secondEnd - secondStart;
			// Example: (0,0)→(2,2) against (0,2)→(2,0) gives directions (2,2) and (2,−2), and
			// cross 2·(−2) − 2·2 = −8, so the result is −1.
			if (!(Vector.CrossProduct(firstDirection, secondDirection) >= 0.0))
			{
				result = -1;
			}
			else
			{
				result = 1;
			}
		}
		return result;
	}

	public static bool IsPointInPolygon(Point point, IReadOnlyList<Point> polygon)
	{
		bool result = false;
		int current = 0;
		// An empty polygon skips the loop and returns false.
		int previous = polygon.Count - 1;
		while (current < polygon.Count)
		{
			bool crossesEdge = (polygon[current].Y > point.Y) != (polygon[previous].Y > point.Y);
			// For a horizontal edge this divides by zero, but crossesEdge is then false, so the
			// value is ignored.
			double crossingX = (polygon[previous].X - polygon[current].X) * (point.Y - polygon[current].Y) / (polygon[previous].Y - polygon[current].Y) + polygon[current].X;
			bool isLeft = point.X < crossingX;
			if (crossesEdge && isLeft)
			{
				result = !result;
			}
			previous = current++;
		}
		return result;
	}

	private static bool AreBoundsDisjoint(Point firstStart, Point firstEnd, Point secondStart, Point secondEnd)
	{
		Rect rect = new Rect(firstStart, firstEnd);
		return !rect.IntersectsWith(new Rect(secondStart, secondEnd));
	}

	private static bool IsStraddling(Point lineStart, Point lineEnd, Point first, Point second)
	{
		Vector toFirst = first - lineStart;
		Vector toSecond = second - lineStart;
		Vector lineDirection = lineEnd - lineStart;
		double firstSide = Vector.CrossProduct(toFirst, lineDirection);
		double secondSide = Vector.CrossProduct(toSecond, lineDirection);
		// A product of zero, meaning an endpoint lies on the line, counts as straddling.
		return firstSide * secondSide <= 0.0;
	}
}
