using System;

namespace Gardalor.IpDevices.Util
{
    /// <summary>
    /// Mutable class with value equality. Changing Width or Height changes its hash, which matters
    /// if it is used as a key.
    /// </summary>
    [Serializable]
    public class Resolution
    {
        public Int32 Width { get; set; }
        public Int32 Height { get; set; }

        public Resolution()
        {
            
        }

        public Resolution(Int32 width, Int32 height)
        {
            Width = width;
            Height = height;
        }

        public override bool Equals(Object obj)
        {
            Resolution res = obj as Resolution;
            // A non-Resolution object becomes null through "as", and the private overload then
            // returns false.
            return Equals(res);
        }

        private bool Equals(Resolution other)
        {
            // The cast to object avoids any overloaded ==, so this is a pure null-reference check.
            return (object)other != null && Width == other.Width && Height == other.Height;
        }

        public override Int32 GetHashCode()
        {
            // Multiplication binds before XOR. Example: 640x480 gives (640*397)^480.
            return Width * 397 ^ Height;
        }

        /// <summary>
        /// Pixel count. Example: 1920x1080 gives 2073600. It can overflow for very large sizes.
        /// </summary>
        public Int32 GetSquare()
        {
            return Height * Width;
        }

        /// <summary>
        /// "W x H", as the stream editors list resolutions (and as OnvifVideoSourceResolution writes itself).
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} x {1}", Width, Height);
        }

        /// <summary>
        /// The resolution that a text names: the editors' "W x H" (anything may follow it) or a VideoResolutions
        /// name such as "Res640x480".
        /// </summary>
        public static Resolution FromString(string text)
        {
            var match = System.Text.RegularExpressions.Regex.Match(text ?? string.Empty, @"(\d+)\s*[xX]\s*(\d+)");
            if (!match.Success)
                throw new FormatException("Not a resolution: " + text);
            return new Resolution(Int32.Parse(match.Groups[1].Value), Int32.Parse(match.Groups[2].Value));
        }

        /// <summary>The stream editors show and pick resolutions as "W x H" texts (null stays null).</summary>
        public static implicit operator Resolution(string text)
        {
            return text == null ? null : FromString(text);
        }

        public static implicit operator string(Resolution resolution)
        {
            return resolution == null ? null : resolution.ToString();
        }
    }
}
