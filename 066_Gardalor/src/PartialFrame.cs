/*
 * Decodes a single JPEG key frame with either a JPEG decoder or the alternate ffmpeg decoder,
 * using a full path and a partial path registered as decoding sub-types. For JPEG, the full path
 * also returns image bytes and frame size, while the partial path fills only the raw planes in
 * _WorkBuffer. Both paths record sampling, channel count, step and surface height.
 * GetSnapshotYcbCr and GetDecodedBytes pick their conversion from the type of the decoder
 * registered for Full decoding, so they assume the buffers were filled by that kind of decoder.
 * Results are cached in _TmpYcCrData and _TmpBitsData, and shared fields are written under a lock
 * on the instance.
 */
using System;
using Gardalor;
using Gardalor.Decoders.DecodingSystem;

/// <summary>Декодер кадра JPEG с возможностью частичного декодирования.</summary>
public class PartialFrame : DecoderContext
{
    /// <summary>Основной тип декодирования с частичным декодированием в качестве подтипов.</summary>
    private static readonly DecodingRule _PrimaryDecodingSubTypes = new DecodingRule(DecodingConstants.PrimaryDecoding, new[] { FrameDecodings.Partly }, new[] { FrameDecodings.Partly });

    /// <summary>Частичное декодирование без подтипов.</summary>
    private static readonly DecodingRule _PartlyDecodingSubTypes = new DecodingRule(FrameDecodings.Partly, new FrameDecodings[0], new FrameDecodings[0]);

    /// <summary>
    /// Set once by the constructor and only exposed through IsPartial; none of this class's
    /// decoding reads it.
    /// </summary>
    private readonly bool _IsPartial;

    public bool IsPartial
    {
        get { return this._IsPartial; }
    }

    public override FrameTypes FrameKind
    {
        get { return FrameTypes.Key; }
    }

    public override FrameEncodingFormats EncodingFormat
    {
        get { return FrameEncodingFormats.Jpeg; }
    }

    /// <summary>
    /// Reports whether a Partly sub-type is registered on this context.
    /// </summary>
    public override bool SupportsPartialDecoding
    {
        get { return this.HasSubType(FrameDecodings.Partly); }
    }

    /// <summary>
    /// Decodability is tested by actually requesting a Partly decode through the base Decode.
    /// </summary>
    public override bool CanDecode()
    {
        return this.Decode(FrameDecodings.Partly);
    }

    /// <summary>
    /// Новый декодер.
    /// </summary>
    /// <param name="mappedMemoryInfo"></param>
    /// <param name="isPartial"></param>
    public PartialFrame(IReferencedBytes mappedMemoryInfo, bool isPartial = false)
        : base(mappedMemoryInfo)
    {
        // The primary rule lists Partly as its sub-type and is served by DecodeFull; the Partly
        // rule has no sub-types and is served by DecodePartly.
        this.AddSubType(_PrimaryDecodingSubTypes, new DecoderPredicate(this.DecodeFull));
        this.AddSubType(_PartlyDecodingSubTypes, new DecoderPredicate(this.DecodePartly));
        this._IsPartial = isPartial;
    }

    public override byte[] GetSnapshotYcbCr()
    {
        // JPEG output is planar with a sampling layout, while ffmpeg output is a converted buffer
        // with a pixel format; any other decoder type gives null.
        FrameDecoderRgbJpegImplementation decoder = this.GetRgbDecoder(FrameDecodings.Full);
        if (decoder is JpegFrameDecoder)
            return this.GetJpegSnapshotYcbCr();
        if (decoder is FfmpegFrameDecoderAlt)
            return this.GetConvertedSnapshotYcbCr();

        return null;
    }

    public override byte[] GetDecodedBytes()
    {
        FrameDecoderRgbJpegImplementation decoder = this.GetRgbDecoder(FrameDecodings.Full);
        if (decoder is JpegFrameDecoder)
            return this.GetJpegDecodedBytes();
        if (decoder is FfmpegFrameDecoderAlt)
            return this.GetConvertedDecodedBytes();

        return null;
    }

    /// <summary>
    /// DecodeFull and DecodePartly differ only for JPEG decoders, because the ffmpeg decoder runs
    /// the same decode either way. An unknown decoder type throws instead of counting as a failed
    /// decode.
    /// </summary>
    private bool DecodeFull(FrameDecoderRgbJpegImplementation frameDecoder)
    {
        JpegFrameDecoder jpegDecoder = frameDecoder as JpegFrameDecoder;
        if (jpegDecoder != null)
            return this.Decode(jpegDecoder, true);

        FfmpegFrameDecoderAlt ffmpegDecoder = frameDecoder as FfmpegFrameDecoderAlt;
        if (ffmpegDecoder != null)
            return this.Decode(ffmpegDecoder);

        throw new ArgumentOutOfRangeException("frameDecoder");
    }

    private bool DecodePartly(FrameDecoderRgbJpegImplementation frameDecoder)
    {
        JpegFrameDecoder jpegDecoder = frameDecoder as JpegFrameDecoder;
        if (jpegDecoder != null)
            return this.Decode(jpegDecoder, false);

        FfmpegFrameDecoderAlt ffmpegDecoder = frameDecoder as FfmpegFrameDecoderAlt;
        if (ffmpegDecoder != null)
            return this.Decode(ffmpegDecoder);

        throw new ArgumentOutOfRangeException("frameDecoder");
    }

    /// <summary>
    /// Декодировать из JPEG во внутренний буфер.
    /// Для доступа к декодированным данным используйте методы <see cref="GetDecodedBytes"/> или <see cref="GetSnapshotYcbCr"/>
    /// </summary>
    /// <param name="decoder">Декодер для работы.</param>
    /// <param name="yCrCb">Декодировать вместе с промежуточными данными и сведениями о размере кадра.</param>
    /// <returns>Возвращает <value>true</value>, если декодирование данных возможно, иначе false.</returns>
    private bool Decode(JpegFrameDecoder decoder, bool yCrCb = false)
    {
        // With a result pool, _WorkBuffer is replaced by a pooled buffer under the lock before
        // decoding and passed to Update after success.
        if (this.ResultFrameBuffers != null)
        {
            lock (this)
                this._WorkBuffer = this.ResultFrameBuffers.Acquire();
        }

        // CurrentBytes is offered as the image output buffer, but it is only read back on the
        // yCrCb path.
        byte[] tmpBuffer = this.CurrentBytes as byte[];

        int width = 0;
        int height = 0;
        int stride = 0;
        // Step and surface height are seeded from the last decode and passed by ref; the fields
        // are updated only after success.
        int step = this.LastStep;
        int surfaceHeight = this.LastHeightSurface;

        bool decoded;
        if (yCrCb)
        {
            decoded = decoder.TryDecodeFrame(this.FrameData, ref tmpBuffer, ref this._WorkBuffer,
                ref this.LastSampling, ref this.LastChannels, ref step, ref surfaceHeight, ref width, ref height, ref stride);
            // On this path, success must come with image bytes, so a null buffer after success
            // throws FrameException.
            if (decoded && tmpBuffer == null)
                throw new FrameException("Кадр декодирован, а декодированных данных нет.");
        }
        else
            decoded = decoder.TryDecodeFrameRaw(this.FrameData, ref this._WorkBuffer,
                ref this.LastSampling, ref this.LastChannels, ref step, ref surfaceHeight);

        // On failure, step, size and snapshot fields keep their old values; only _WorkBuffer,
        // LastSampling and LastChannels, passed by ref, may have changed.
        if (!decoded)
            return false;

        lock (this)
        {
            // ResultFrameDataType records the request as it was, including Part; then Part is
            // cleared so later decodes no longer ask for it.
            this.ResultFrameDataType = this.RequireImageData;

            this.LastStep = step;
            this.LastHeightSurface = surfaceHeight;

            if (this.RequireImageData.HasFlag(VideoRequiredTypes.Part))
                this.RequireImageData &= ~VideoRequiredTypes.Part;

            if (this.ResultFrameBuffers != null)
                this.ResultFrameBuffers.Update(this._WorkBuffer);

            if (yCrCb)
            {
                // A full decode adds IntData to the requested types for later decodes.
                this.RequireImageData |= VideoRequiredTypes.IntData;

                this.CurrentBytes = tmpBuffer;

                Int32Size size = new Int32Size(width, height);
                // A stride equal to the width rounded up to a multiple of 8 counts as one byte per
                // pixel. For example, width 100 aligns to 104, so stride 104 gives Monochrome
                // while stride 312 gives RGB888. Display and coded size are both width by height.
                McPixelFormats pixelFormat = stride == BitMath.AlignUp(width, 8) ? McPixelFormats.Monochrome : McPixelFormats.Rgb888;
                this.UpdateSnapshotDataInfo(size, pixelFormat, size);
            }
        }

        return true;
    }

    /// <summary>
    /// Follows the same publish-under-lock flow as the full primary path of
    /// FrameDecoderBase.TryDecodeFrame, but without the initialization check and passing
    /// RequiredSize instead of an empty size.
    /// </summary>
    private bool Decode(FfmpegFrameDecoderAlt decoder)
    {
        if (this.TmpIntDataBuffers != null)
        {
            lock (this)
                this.TmpIntData = this.TmpIntDataBuffers.Acquire();
        }

        VideoRequiredTypes requiredTypes = this.RequireImageData;
        DecodedFrame2 decodedFrame = new DecodedFrame2() { ImageData = this.CurrentBytes as byte[] };
        ConvertedFrame convertedFrame = new ConvertedFrame() { Data = this.TmpIntData, PixelFormat = this.TmpIntDataPixelFormat };

        bool decoded = decoder.TryDecodeFrame(this.FrameData, ref requiredTypes, ref decodedFrame, ref convertedFrame, this.RequiredSize);
        if (decoded)
        {
            lock (this)
            {
                this.ResultFrameDataType = requiredTypes;
                this.CurrentBytes = decodedFrame.ImageData;
                this.UpdateSnapshotDataInfo(decodedFrame.DisplaySize, decodedFrame.PixelFormat, decodedFrame.CodedSize);
                this.TmpIntData = convertedFrame.Data;
                this.TmpIntDataPixelFormat = convertedFrame.PixelFormat;
                this.LastStep = convertedFrame.AlignedWidth;
                this.LastHeightSurface = convertedFrame.AlignedHeight;

                if (this.TmpIntDataBuffers != null)
                    this.TmpIntDataBuffers.Update(this.TmpIntData);
            }
        }

        return decoded;
    }

    /// <summary>
    /// Upsamples the stored JPEG planes to YCbCr, using the sampling, channels and aligned size
    /// from the last JPEG decode.
    /// </summary>
    private byte[] GetJpegSnapshotYcbCr()
    {
        if (this._TmpYcCrData != null)
            return this._TmpYcCrData;

        byte[] resultData = this._WorkBuffer;
        if (resultData == null)
            return null;

        this.CreateYCbCrBuffer();

        FrameConversion.UpsampleJpegPlanes(resultData, this.LastSampling, this.LastChannels, this.LastStep, this.LastHeightSurface, this._TmpYcCrData);

        return this._TmpYcCrData;
    }

    private byte[] GetJpegDecodedBytes()
    {
        if (this._TmpBitsData != null)
            return this._TmpBitsData;

        byte[] resultData = this._WorkBuffer;
        if (resultData == null)
            return null;

        this.CreateBitsBuffer();

        Ipp_JPEG_SAMPLING sampling = this.LastSampling;
        int channels = this.LastChannels;
        // JS_OTHER planes are not converted directly. They are first upsampled to YCbCr, which
        // also fills that cache, and then converted as three-channel 4:4:4.
        if (this.LastSampling == Ipp_JPEG_SAMPLING.JS_OTHER)
        {
            resultData = this.GetJpegSnapshotYcbCr();
            sampling = Ipp_JPEG_SAMPLING.JS_444;
            channels = 3;
        }

        FrameConversion.ConvertJpegSamplingToBgr(resultData, sampling, channels, this.LastStep, this.LastHeightSurface, this._TmpBitsData);

        return this._TmpBitsData;
    }

    /// <summary>
    /// Same rules as FrameDecoderBase.GetDecodedBytes, applied to ffmpeg output.
    /// </summary>
    private byte[] GetConvertedDecodedBytes()
    {
        if (this._TmpBitsData != null)
            return this._TmpBitsData;

        if (this.TmpIntData == null)
            return null;

        if (this.TmpIntDataPixelFormat == McPixelFormats.Rgb888)
            return this._TmpBitsData = this.TmpIntData;

        if (this.TmpIntDataPixelFormat != McPixelFormats.YCbCr)
            return null;

        this.CreateBitsBuffer();

        YCbCrColorConverter.ConvertToBgr(this.TmpIntData, this.LastStep, this.LastHeightSurface, this._TmpBitsData);

        return this._TmpBitsData;
    }

    private byte[] GetConvertedSnapshotYcbCr()
    {
        if (this._TmpYcCrData != null)
            return this._TmpYcCrData;

        if (this.TmpIntData == null)
            return null;

        if (this.TmpIntDataPixelFormat == McPixelFormats.YCbCr)
            return this._TmpYcCrData = this.TmpIntData;

        if (this.TmpIntDataPixelFormat != McPixelFormats.Rgb888)
            return null;

        // Unlike FrameDecoderBase.GetSnapshotYcbCr, the RGB888 conversion here also requires
        // _TmpBgrToYcCr to be set; otherwise the result is null.
        if (this._TmpBgrToYcCr == null)
            return null;

        this.CreateYCbCrBuffer();

        ImageColorConverter.ConvertBgrToYCbCr(this.TmpIntData, this.LastStep, this.LastHeightSurface, this._TmpYcCrData);

        return this._TmpYcCrData;
    }
}
