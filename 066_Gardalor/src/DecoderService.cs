using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Decoders.PlatformInvoke;
using Gardalor.Frames.Sound;
using Gardalor.Sound;

/// <summary>
/// The decoder service (IDecoderService), missing from the repository and written from its contract: it makes
/// the decoders of this part by their type. Video: the FFmpeg (McLibav) decoders of MPEG-4 (FfmpegFrameDecoder,
/// a VideoDecoderBase) and H.264 (FfmpegFrameDecoderAlt); sound: the IPP speech and MP3 decoders.
/// </summary>
public class DecoderService : IDecoderService
{
    private static readonly FrameDecoderTypes[] Mpeg4Types = { FrameDecoderTypes.FFmpegMpeg4Lav53 };
    private static readonly FrameDecoderTypes[] H264Types = { FrameDecoderTypes.FFmpegH264Lav53, FrameDecoderTypes.FFmpegH264Sw, FrameDecoderTypes.FFmpegH264Hw };

    public DecoderBase CreateDecoder(FrameDecoderTypes types, DecodingSubscriberParams @params, IppDeinterlacingMethod deinterlacingMethod = default(IppDeinterlacingMethod))
    {
        if (@params == null)
            throw new ArgumentNullException("params");
        if (Mpeg4Types.Contains(types))
            return new FfmpegFrameDecoder(@params.PixelFormat, @params.ScaleQuality, @params.FrameSize);
        if (H264Types.Contains(types))
            return new FfmpegFrameDecoderAlt(@params.PixelFormat, @params.ScaleQuality, @params.FrameSize);
        throw new NotSupportedException("No decoder " + types + " here");
    }

    public DecoderCatalog GetDecoderCatalog()
    {
        return new DecoderCatalog(Mpeg4Types.Concat(H264Types).ToList());
    }

    public DecoderBase CreateDecoderFromSource(DecodingSource source, DecodingSubscriberParams @params)
    {
        switch (source.EncodingFormat)
        {
            case FrameEncodingFormats.MPEG4_I:
            case FrameEncodingFormats.MPEG4_P:
                return CreateDecoder(FrameDecoderTypes.FFmpegMpeg4Lav53, @params);
            case FrameEncodingFormats.H264_I:
            case FrameEncodingFormats.H264_P:
                return CreateDecoder(FrameDecoderTypes.FFmpegH264Lav53, @params);
            default:
                throw new NotSupportedException("No decoder of " + source.EncodingFormat + " here");
        }
    }

    public SoundDecoder CreateSoundDecoderFromFrame(RawSoundFrame frame)
    {
        return SoundDecoder.Create(frame);
    }

    /// <summary>The caller's decoder while it takes the frame's format, else a new one (the old one is disposed).</summary>
    public SoundDecoder CreateSoundDecoderFromFrameEx(SoundDecoder decoder, RawSoundFrame frame)
    {
        if (decoder != null && decoder.CanDecode(frame))
            return decoder;
        if (decoder != null)
            decoder.Dispose();
        return SoundDecoder.Create(frame);
    }
}

/// <summary>What a subscriber wants of the decoded pictures: their pixel format, and size (empty: as decoded) with its scaling.</summary>
public class DecodingSubscriberParams
{
    public DecodingSubscriberParams(McPixelFormats pixelFormat, IppScaleQuality scaleQuality, Int32Size frameSize)
    {
        PixelFormat = pixelFormat;
        ScaleQuality = scaleQuality;
        FrameSize = frameSize;
    }

    public McPixelFormats PixelFormat { get; private set; }

    public IppScaleQuality ScaleQuality { get; private set; }

    public Int32Size FrameSize { get; private set; }
}

/// <summary>The decoder types that the service makes.</summary>
public class DecoderCatalog
{
    public DecoderCatalog(IList<FrameDecoderTypes> decoderTypes)
    {
        DecoderTypes = decoderTypes;
    }

    public IList<FrameDecoderTypes> DecoderTypes { get; private set; }
}

/// <summary>What is to be decoded: the encoding of the stream's frames.</summary>
public class DecodingSource
{
    public DecodingSource(FrameEncodingFormats encodingFormat)
    {
        EncodingFormat = encodingFormat;
    }

    public FrameEncodingFormats EncodingFormat { get; private set; }
}
