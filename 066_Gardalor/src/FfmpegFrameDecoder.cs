/*
 * Adapts an IppVideoDecoder created for the MPEG-4 codec to VideoDecoderBase by forwarding every
 * member to that one inner instance. The constructor builds the inner decoder and
 * default-initializes it, so from then on IsReady and SpecInitData report that decoder's state.
 * TryDecodeFrame and TryDecodeRawFrame make the same inner call, so they behave identically.
 * TryGetDecodedFrame always copies out BGR24, whatever pixelFormat was passed in. Reset only
 * releases decoder state, while Dispose disposes the inner decoder.
 */
using System;
using Gardalor;
using Gardalor.PlatformInvoke.FFmpeg;

internal class FfmpegFrameDecoder: VideoDecoderBase, IDisposable {
   private readonly IppVideoDecoder _decoder;

   public FfmpegFrameDecoder(McPixelFormats pixelFormat, IppScaleQuality scaleQuality, Int32Size frameSize) {
      _decoder = new IppVideoDecoder(FFmpegCodecId.CODEC_ID_MPEG4, pixelFormat, scaleQuality, frameSize);
      _decoder.InitializeDefault();
   }

   public override Byte[] SpecInitData {
      get {
         return _decoder.SpecInitData;
      }
   }

   /// <summary>
   /// Флаг декодера показывающий, что декодер полностью инициализирован, и готов к декодированию кадров
   /// </summary>
   public override Boolean IsReady {
      get {
         return _decoder.IsInitialized;
      }
   }
   /// <summary>
   /// Returns the inner decoder's status code unchanged, so the caller must interpret it.
   /// </summary>
   public override Int32 InitializeWithSpec(Byte[] buf) {
      return _decoder.InitializeWithSpec(buf);
   }
   /// <summary>
   /// Декодирование сжатных байт в массив байтов указанного пиксельного формата
   /// </summary>
   /// <param name="source">Сжатный буфер</param>
   /// <param name="imageInformation">Описание декодируемого изображения</param>
   /// <param name="decodedImage">Декодированное изображение</param>
   /// <param name="expectedFormat">Ожидаемый формат</param>
   /// <returns>Результат декодирования</returns>
   public override Boolean TryDecodeFrame(IReferencedBytes source, ref VideoRequiredTypes vflags, ref DecodedFrame2 imageInformation, ref ConvertedFrame decodedImage, Int32Size expectedFormat) {
      return _decoder.TryDecodeFrame(source, ref vflags, ref imageInformation, ref decodedImage, expectedFormat);
   }
   public override Boolean TryDecodeRawFrame(IReferencedBytes source, ref VideoRequiredTypes vflags, ref DecodedFrame2 imageInformation, ref ConvertedFrame decodedImage, Int32Size expectedFormat) {
      return _decoder.TryDecodeFrame(source, ref vflags, ref imageInformation, ref decodedImage, expectedFormat);
   }
   public override Boolean TryGetDecodedFrame(ref Byte[] decodedBuffer, ref Int32 decodedFrameNumber, Int32Size sizes) {
      // The BGR24 target is fixed here; the constructor's pixelFormat only reaches the inner
      // decoder's constructor.
      return _decoder.TryCopyFrame(ref decodedBuffer, ref decodedFrameNumber, sizes, McPixelFormats.BGR24);
   }
   public override void Reset() {
      _decoder.ReleaseDecoder();
   }

   public void Dispose() {
      _decoder.Dispose();
   }
}
