using System;

namespace Gardalor
{
    /// <summary>What a video decoder is asked to give for a frame (and, after decoding, what it gave).</summary>
    [Flags]
    public enum VideoRequiredTypes
    {
        /// <summary>The decoded picture in the decoder's output format (DecodedFrame2.ImageData).</summary>
        Undefined = 0,
        RawImageData = 1,

        /// <summary>The picture converted for display (ConvertedFrame).</summary>
        Image = 2,

        /// <summary>One picture at a time as RGB24 (the analysis plug-ins' settings).</summary>
        OneRgb24 = 4,

        /// <summary>Every picture above (the older camera editor's settings host for the analysis plug-ins).</summary>
        all = RawImageData | Image | OneRgb24
    }
}
