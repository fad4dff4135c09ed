using System;

namespace Gardalor
{
    /// <summary>A size in whole pixels (a frame's, a picture's); Empty is 0 x 0.</summary>
    [Serializable]
    public struct Int32Size : IEquatable<Int32Size>
    {
        public static readonly Int32Size Empty = new Int32Size(0, 0);

        public Int32Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width;

        public int Height;

        public bool IsEmpty
        {
            get { return Width == 0 && Height == 0; }
        }

        public bool Equals(Int32Size other)
        {
            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is Int32Size && Equals((Int32Size)obj);
        }

        public override int GetHashCode()
        {
            return Width * 397 ^ Height;
        }

        public static bool operator ==(Int32Size a, Int32Size b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Int32Size a, Int32Size b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }
}
