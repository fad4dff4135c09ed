using System;
using System.Windows;

namespace PeopleCounting3D.Client
{
    /// <summary>The line editor's arithmetic, apart from its view.</summary>
    internal static class Geometry2D
    {
        /// <summary>Half the arrow's length, as a share of the picture's smaller side.</summary>
        private const double ArrowHalfLengthShare = 0.1;

        /// <summary>
        /// The two-headed arrow that crosses the counting line p1-p2 at its middle, at right angles, and shows its two
        /// sides: its shaft runs from np2 (the tip on side 1, left of the way from p1 to p2 as the picture shows it) to np1
        /// (the tip on side 2); sp1 and sp2 are the ends of the head's wings at np2, np3 and sp3 those at np1, each wing
        /// at <paramref name="angle"/> (radians) to the shaft and half as long as a half of it. A line of no length is
        /// taken as running left to right.
        /// </summary>
        public static void GetArrowPoints(double angle, Size size, Point p1, Point p2, out Point np1, out Point np2,
            out Point sp1, out Point sp2, out Point np3, out Point sp3)
        {
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y, length = Math.Sqrt(dx * dx + dy * dy);
            if (length > 0)
            {
                dx /= length;
                dy /= length;
            }
            else
            {
                dx = 1;
                dy = 0;
            }

            // The normal that points to side 2: turned a quarter clockwise on the screen, whose y runs downwards.
            double nx = -dy, ny = dx;
            double half = ArrowHalfLengthShare * Math.Min(size.Width, size.Height), wing = half / 2;
            var middle = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

            np1 = new Point(middle.X + nx * half, middle.Y + ny * half);
            np2 = new Point(middle.X - nx * half, middle.Y - ny * half);
            // Wings at np2 point back along +n, those at np1 along -n, each turned by the angle either way.
            sp1 = Wing(np2, nx, ny, angle, wing);
            sp2 = Wing(np2, nx, ny, -angle, wing);
            np3 = Wing(np1, -nx, -ny, angle, wing);
            sp3 = Wing(np1, -nx, -ny, -angle, wing);
        }

        private static Point Wing(Point tip, double x, double y, double angle, double length)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            return new Point(tip.X + (x * cos - y * sin) * length, tip.Y + (x * sin + y * cos) * length);
        }
    }
}
