/*
 * Referenced image data with timestamp, size, stride and bit depth, and a try-style accessor for
 * raw bytes.
 */
using System;
using System.Drawing;

namespace Gardalor
{
    public interface IReferencedImage : IReferencedData
    {
        DateTime Timestamp { get; }
        Size Size { get; }
        int Stride { get; }
        int BitPerPixel { get; }

        IUnsafeBytes TryGetUnsafeBytes();
    }
}
