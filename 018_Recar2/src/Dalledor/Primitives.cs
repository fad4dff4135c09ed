using System;

// Geometry primitives of the Dalledor base library (missing from the repository), written from their callers in the
// Recar2 engine: integer and floating points, sizes and rectangles, left/top inclusive and right/bottom exclusive.
namespace Dalledor.Primitives
{
    [Serializable]
    public struct Point
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public static explicit operator PointF(Point p) => new PointF(p.X, p.Y);

        public override string ToString() => $"{{X={X}, Y={Y}}}";
    }

    [Serializable]
    public struct PointF
    {
        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public override string ToString() => $"{{X={X}, Y={Y}}}";
    }

    [Serializable]
    public struct PointD
    {
        public static readonly PointD Empty = new PointD();

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    [Serializable]
    public struct Size
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public override string ToString() => $"{{Width={Width}, Height={Height}}}";
    }

    [Serializable]
    public struct SizeD
    {
        public SizeD(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }

        public override string ToString() => $"{{Width={Width}, Height={Height}}}";
    }

    [Serializable]
    public struct Rectangle : IEquatable<Rectangle>
    {
        public static readonly Rectangle Empty = new Rectangle();

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Left => X;

        public int Top => Y;

        public int Right => X + Width;

        public int Bottom => Y + Height;

        public bool IsEmpty => Width == 0 && Height == 0 && X == 0 && Y == 0;

        public static Rectangle FromLTRB(int left, int top, int right, int bottom) => new Rectangle(left, top, right - left, bottom - top);

        /// <summary>The smallest rectangle holding both.</summary>
        public static Rectangle Union(Rectangle a, Rectangle b) =>
            FromLTRB(Math.Min(a.Left, b.Left), Math.Min(a.Top, b.Top), Math.Max(a.Right, b.Right), Math.Max(a.Bottom, b.Bottom));

        /// <summary>The common part of both, or Empty when they do not overlap.</summary>
        public static Rectangle Intersect(Rectangle a, Rectangle b)
        {
            int left = Math.Max(a.Left, b.Left), top = Math.Max(a.Top, b.Top);
            int right = Math.Min(a.Right, b.Right), bottom = Math.Min(a.Bottom, b.Bottom);
            return right >= left && bottom >= top ? FromLTRB(left, top, right, bottom) : Empty;
        }

        public bool Equals(Rectangle other) => X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is Rectangle other && Equals(other);

        public override int GetHashCode() => X ^ (Y << 7) ^ (Width << 14) ^ (Height << 21);

        public static bool operator ==(Rectangle a, Rectangle b) => a.Equals(b);

        public static bool operator !=(Rectangle a, Rectangle b) => !a.Equals(b);

        public override string ToString() => $"{{X={X}, Y={Y}, Width={Width}, Height={Height}}}";
    }

    [Serializable]
    public struct RectangleD
    {
        public RectangleD(PointD location, SizeD size)
        {
            X = location.X;
            Y = location.Y;
            Width = size.Width;
            Height = size.Height;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public SizeD Size => new SizeD(Width, Height);
    }
}
