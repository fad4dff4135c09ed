/*
 * Extension helpers for the text fields of device messages: they strip the header, read relative
 * points and read counted point lists with a shared cursor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using GUISDK;

internal static class ParseHelpers {
	public static string StripHeader(this string message) {
		// Returns the text after the second "#": "!x#abc#rest" gives "rest". If there is no second
		// "#", the index works out to 0 and the whole message is returned.
		var dataStart = message.IndexOf('#', message.IndexOf('#') + 1) + 1;
		return message.Substring(dataStart);
	}

	public static Point ParseRelativePoint(this string p) {
		// Commas become dots so "0,5;0,25" parses the same as "0.5;0.25"; both values must lie in
		// 0 to 1 inclusive.
		var splitPoints = p.Replace(',', '.').Split(';');
		if (splitPoints.Length != 2) {
			throw new ArgumentException("Relative point data was too short");
		}

		var x = float.Parse(splitPoints[0], NumberStyles.Any, CultureInfo.InvariantCulture);
		var y = float.Parse(splitPoints[1], NumberStyles.Any, CultureInfo.InvariantCulture);

		if (x < 0f || x > 1f || y < 0f || y > 1f) {
			throw new ArgumentException("Relative point data was out of range");
		}

		return new Point(x, y);
	}

	public static Point[] ParsePoints(this string[] chunks, ref int cc) {
		var points = new List<Point>();

		// Reads a point count, then count pairs of x and y, leaving cc just after the last field
		// it used.
		var ptQty = int.Parse(chunks[cc++]);
		for (var i = 0; i < ptQty; ++i) {
			var point = (chunks[cc] + ";" + chunks[cc + 1]).ParseRelativePoint();
			cc += 2;

			if (point.X > -1 && point.Y > -1) {
				points.Add(point);
			}
		}

		return points.ToArray();
	}

	public static ZoneBase ParseZone(string zoneString) {
		return null;
	}
}
