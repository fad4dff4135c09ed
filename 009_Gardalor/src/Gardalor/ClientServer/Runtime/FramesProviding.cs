using System;
using Gardalor;

/// <summary>What a provider of a channel's frames (live or archive) was asked for.</summary>
public interface IFramesProviderParams
{
    Guid ChannelId { get; }

    bool IsSoundOn { get; }
}

/// <summary>A running supply of a channel's frames into a queue; disposing it ends the supply.</summary>
public interface ChannelStreamTask : IDisposable
{
    IFramesProviderParams GetFramesParams();
}

/// <summary>Kinds of frame encodings.</summary>
public static class FrameFormatChecks
{
    public static bool IsVideoFormat(FrameEncodingFormats format)
    {
        switch (format)
        {
            case FrameEncodingFormats.MPEG4_I:
            case FrameEncodingFormats.MPEG4_P:
            case FrameEncodingFormats.H264_I:
            case FrameEncodingFormats.H264_P:
                return true;
            default:
                return false;
        }
    }

    /// <summary>Formats of single pictures (MJPEG frames, bitmaps).</summary>
    public static bool IsPictureFormat(FrameEncodingFormats format)
    {
        return format == FrameEncodingFormats.MJPEG || format == FrameEncodingFormats.BMP;
    }
}
