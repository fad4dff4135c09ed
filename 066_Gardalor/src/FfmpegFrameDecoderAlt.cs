/*
 * Works like the MPEG-4 adapter but derives from ManagedDecoderBase and wraps an H.264
 * IppVideoDecoder, which the constructor default-initializes. TryDecodeFrame is not an override,
 * so callers reach it only through this concrete type. TryGetDecodedFrame always copies BGR24, and
 * Reset releases rather than disposes the inner decoder.
 */
using System;
using Gardalor;
using Gardalor.PlatformInvoke.FFmpeg;

internal class FfmpegFrameDecoderAlt: ManagedDecoderBase, IDisposable {
   private readonly IppVideoDecoder _decoder;

   /// <summary>
   /// Флаг показывающий, что декодер поддерживает прогрессивное декодирование
   /// </summary>
   public override Boolean CanDecode {
      get {
         return true;
      }
   }
   public FfmpegFrameDecoderAlt(McPixelFormats pixelFormat, IppScaleQuality scaleQuality, Int32Size frameSize) {
      _decoder = new IppVideoDecoder(FFmpegCodecId.CODEC_ID_H264, pixelFormat, scaleQuality, frameSize);
      _decoder.InitializeDefault();
   }
   public Boolean TryDecodeFrame(IReferencedBytes source, ref VideoRequiredTypes vflags, ref DecodedFrame2 imageInformation, ref ConvertedFrame decodedImage, Int32Size expectedFormat) {
      return _decoder.TryDecodeFrame(source, ref vflags, ref imageInformation, ref decodedImage, expectedFormat);
   }
   public override Boolean TryGetDecodedFrame(ref Byte[] decodedBuffer, ref Int32 decodedFrameNumber, Int32Size sizes) {
      return _decoder.TryCopyFrame(ref decodedBuffer, ref decodedFrameNumber, sizes, McPixelFormats.BGR24);
   }
   public override void Reset() {
      // ReleaseDecoder is used here; the inner decoder is disposed only in Dispose.
      _decoder.ReleaseDecoder();
   }

   public void Dispose() {
      _decoder.Dispose();
   }
}
