/*
 * Decodes a single H.264 key frame through an ffmpeg decoder that must first be initialized with
 * ExpectedBytes. The primary sub-type maps to a full decode with frame info, and the default
 * decoding kind maps to a conversion-only decode. Both paths reinitialize the decoder when needed,
 * then call the base TryDecodeFrame on the primary entry point.
 */
using Gardalor;
using Gardalor.Decoders.DecodingSystem;
using Gardalor.Util;

/// <summary>Декодер кадра, требующий инициализации декодера ожидаемыми данными.</summary>
internal class PlainFrame : FrameDecoderBase
{
    private const bool UsePrimaryDecoder = true;

    /// <summary>
    /// These rules read DecodingDefaults.DefaultDecoding once, at type initialization, so later
    /// changes to that static field do not reach them, while CanDecode and SupportsPartialDecoding
    /// read it on each call.
    /// </summary>
    private static readonly DecodingRule _PrimaryDecodingSubTypes = new DecodingRule(DecodingConstants.PrimaryDecoding, new[] { DecodingDefaults.DefaultDecoding }, new[] { DecodingDefaults.DefaultDecoding });

    private static readonly DecodingRule _DefaultDecodingSubTypes = new DecodingRule(DecodingDefaults.DefaultDecoding, new FrameDecodings[0], new FrameDecodings[0]);

    /// <summary>
    /// Данные, которыми должен быть инициализирован декодер.
    /// </summary>
    public byte[] ExpectedBytes;

    public override FrameTypes FrameKind
    {
        get { return FrameTypes.Key; }
    }

    public override FrameEncodingFormats EncodingFormat
    {
        get { return FrameEncodingFormats.H264; }
    }

    public override bool SupportsPartialDecoding
    {
        get { return this.HasSubType(DecodingDefaults.DefaultDecoding); }
    }

    public PlainFrame(IReferencedBytes mappedMemoryInfo)
        : base(mappedMemoryInfo)
    {
        this.AddSubType(_PrimaryDecodingSubTypes, new DecoderPredicate(this.DecodeFull));
        this.AddSubType(_DefaultDecodingSubTypes, new DecoderPredicate(this.DecodeConverted));
    }

    public override bool CanDecode()
    {
        return this.Decode(DecodingDefaults.DefaultDecoding);
    }

    private bool DecodeFull(FrameDecoderRgbJpegImplementation frameDecoder)
    {
        // The cast throws InvalidCastException for any other decoder type.
        FfmpegFrameDecoder decoder = (FfmpegFrameDecoder)frameDecoder;
        this.EnsureInitialized(decoder);
        return this.TryDecodeFrame(decoder, UsePrimaryDecoder, true);
    }

    private bool DecodeConverted(FrameDecoderRgbJpegImplementation frameDecoder)
    {
        FfmpegFrameDecoder decoder = (FfmpegFrameDecoder)frameDecoder;
        this.EnsureInitialized(decoder);
        return this.TryDecodeFrame(decoder, UsePrimaryDecoder, false);
    }

    /// <summary>
    /// Переинициализировать декодер, если он не инициализирован или инициализирован другими данными.
    /// </summary>
    private void EnsureInitialized(FfmpegFrameDecoder decoder)
    {
        // Reinitializes when the decoder is uninitialized or its ExpectedBytes differ in content
        // from this frame's, so matching data skips reinitialization.
        if (!decoder.IsInitialized || !EqualityHelper.AreBytesEquals(decoder.ExpectedBytes, this.ExpectedBytes))
            decoder.Initialize(this.ExpectedBytes);
    }
}
