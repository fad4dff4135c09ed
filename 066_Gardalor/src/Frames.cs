/*
 * Plain value holders passing images between decoding steps: DecodedFrame2 holds decoder output
 * with display and coded sizes, ConvertedFrame a converted copy with its aligned size.
 */
using Gardalor;

/// <summary>Преобразованный кадр.</summary>
public struct ConvertedFrame
{
    public byte[] Data;
    public int AlignedWidth;
    public int AlignedHeight;
    public McPixelFormats PixelFormat;
} //ConvertedFrame

/// <summary>Декодированный кадр.</summary>
public struct DecodedFrame2
{
    public byte[] ImageData;
    public Int32Size DisplaySize;
    public McPixelFormats PixelFormat;
    public Int32Size CodedSize;
} //DecodedFrame2
