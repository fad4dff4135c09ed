/*
 * Shared decode-and-convert logic for ffmpeg-based frame decoders. TryDecodeFrame runs a primary
 * or secondary decode into the intermediate buffer and records its pixel format and aligned size.
 * GetSnapshotYcbCr and GetDecodedBytes later turn that buffer into YCbCr or BGR on demand. Each
 * getter caches its result in a context field, and when the intermediate data is already in the
 * wanted format it returns that same array rather than a copy. Shared fields are written under a
 * lock on the instance.
 */
using Gardalor;

/// <summary>Базовый декодер кадров, преобразующий декодированные данные в форматы BGR и YCbCr.</summary>
internal abstract class FrameDecoderBase : DecoderContext
{
    /// <summary>
    /// Новый декодер.
    /// </summary>
    /// <param name="mappedMemoryInfo"></param>
    protected FrameDecoderBase(IReferencedBytes mappedMemoryInfo)
        : base(mappedMemoryInfo)
    {
    }

    /// <summary>
    /// Данные получившегося декодирования в формате YCbCr.
    /// </summary>
    /// <returns>Кадр в формате яркость или null, если нет возможности декодировать данные.</returns>
    public override byte[] GetSnapshotYcbCr()
    {
        // A cached result is returned as is, so conversion happens at most once while the field
        // stays set.
        if (this._TmpYcCrData != null)
            return this._TmpYcCrData;

        if (this.TmpIntData == null)
            return null;

        // Already YCbCr: the cache field is pointed at the intermediate array itself, not a copy
        // of it.
        if (this.TmpIntDataPixelFormat == McPixelFormats.YCbCr)
            return this._TmpYcCrData = this.TmpIntData;

        // Only RGB888 has a conversion path here; any other format gives null.
        if (this.TmpIntDataPixelFormat != McPixelFormats.Rgb888)
            return null;

        // The destination is created before the converter writes into it; LastStep and
        // LastHeightSurface are the aligned dimensions from the last successful decode.
        this.CreateYCbCrBuffer();

        ImageColorConverter.ConvertBgrToYCbCr(this.TmpIntData, this.LastStep, this.LastHeightSurface, this._TmpYcCrData);

        return this._TmpYcCrData;
    }

    /// <summary>
    /// Данные получившегося декодирования в формате BGR.
    /// </summary>
    /// <returns>null, если нет возможности декодировать данные.</returns>
    public override byte[] GetDecodedBytes()
    {
        // Mirror of GetSnapshotYcbCr: cached BGR wins, RGB888 data is returned as is, YCbCr is
        // converted, and anything else gives null.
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

    /// <summary>
    /// withFrameInfo chooses a full decode that also returns image bytes and sizes, or a
    /// conversion-only pass; usePrimaryDecoder picks the primary or secondary entry point. Returns
    /// false at once for an uninitialized decoder.
    /// </summary>
    protected bool TryDecodeFrame(FfmpegFrameDecoder decoder, bool usePrimaryDecoder, bool withFrameInfo = true)
    {
        if (!decoder.IsInitialized)
            return false;

        // With a buffer pool, a pooled buffer is taken under the lock and becomes the conversion
        // target.
        if (this.TmpIntDataBuffers != null)
        {
            lock (this)
                this.TmpIntData = this.TmpIntDataBuffers.Acquire();
        }

        VideoRequiredTypes requiredTypes = this.RequireImageData;
        // Existing arrays go in by ref, and the values read back afterwards, not these, are what
        // get stored.
        DecodedFrame2 decodedFrame = new DecodedFrame2() { ImageData = this.CurrentBytes as byte[] };
        ConvertedFrame convertedFrame = new ConvertedFrame() { Data = this.TmpIntData, PixelFormat = this.TmpIntDataPixelFormat };

        bool decoded;
        if (withFrameInfo)
        {
            decoded = usePrimaryDecoder
                ? decoder.TryDecodeFrame(this.FrameData, ref requiredTypes, ref decodedFrame, ref convertedFrame, Int32Size.Empty)
                : decoder.TryDecodeFrameSecondary(this.FrameData, ref requiredTypes, ref decodedFrame, ref convertedFrame, Int32Size.Empty);
        }
        else
        {
            decoded = usePrimaryDecoder
                ? decoder.TryConvertFrame(this.FrameData, ref requiredTypes, ref convertedFrame)
                : decoder.TryConvertFrameSecondary(this.FrameData, ref requiredTypes, ref convertedFrame);
        }

        // All result fields change together under the lock, so a reader taking the same lock sees
        // a consistent step, height, buffer and format.
        if (decoded)
        {
            lock (this)
            {
                this.ResultFrameDataType = requiredTypes;
                this.LastStep = convertedFrame.AlignedWidth;
                this.LastHeightSurface = convertedFrame.AlignedHeight;
                this.TmpIntData = convertedFrame.Data;
                this.TmpIntDataPixelFormat = convertedFrame.PixelFormat;

                if (this.TmpIntDataBuffers != null)
                    this.TmpIntDataBuffers.Update(this.TmpIntData);

                // Only a full decode refreshes CurrentBytes and snapshot info; a conversion-only
                // pass keeps those from the previous decode.
                if (withFrameInfo)
                {
                    this.CurrentBytes = decodedFrame.ImageData;
                    this.UpdateSnapshotDataInfo(decodedFrame.DisplaySize, decodedFrame.PixelFormat, decodedFrame.CodedSize);
                }
            }
        }

        return decoded;
    }
}
