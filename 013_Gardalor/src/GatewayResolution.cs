using System;

namespace Gardalor
{
    /// <summary>The size levels that the mobile gateway encodes to, and the source's own size.</summary>
    public enum ResolutionTypes
    {
        High,
        Middle,
        Low,
        Original,
        Custom,
    }

    /// <summary>One size level of the mobile gateway: frame size, frame rate limit, whether P-frames are sent.</summary>
    [Serializable]
    public class GatewayResolution
    {
        public GatewayResolution()
        {
            IsEnabled = true;
        }

        public GatewayResolution(int width, int height)
            : this()
        {
            Width = width;
            Height = height;
        }

        public GatewayResolution(GatewayResolution other)
        {
            Width = other.Width;
            Height = other.Height;
            IsEnabled = other.IsEnabled;
            FpsLimit = other.FpsLimit;
            UsePFrames = other.UsePFrames;
            Type = other.Type;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>Only the low level can be switched off.</summary>
        public bool IsEnabled { get; set; }

        /// <summary>Most frames per second at this level, 0 for no limit.</summary>
        public int FpsLimit { get; set; }

        public bool UsePFrames { get; set; }

        public ResolutionTypes Type { get; set; }
    }
}
