/*
 * Decodes a JPEG held in an IReferencedBytes through native calls, reading the header first and
 * then decoding into caller-supplied buffers. TryDecodeFrame fills a packed pixel buffer and a
 * color-plane buffer. When the native one-byte flag reads 0, it rebuilds the color planes itself,
 * using _convertedBuffer as scratch. TryDecodeFrameRaw fills only the color-plane buffer. Both
 * size that buffer with GetColorBufferLength and turn every failure or exception into false.
 */
using System;
using Gardalor;

public unsafe class JpegFrameDecoder: ManagedDecoderBase {
   /// <summary>
   /// Флаг показывающий, что декодер поддерживает прогрессивное декодирование
   /// </summary>
   public override Boolean CanDecode {
      get {
         return true;
      }
   }

   /// <summary>
   /// Scratch space for the fallback resize, kept between calls and reallocated only when its
   /// required length changes; Reset drops it.
   /// </summary>
   private Byte[] _convertedBuffer;

   public override void Reset() {
      _convertedBuffer = null;
   }
   public virtual Boolean TryDecodeFrame(IReferencedBytes source, ref Byte[] decodedBuffer, ref Byte[] decodedColorBuffer, ref Ipp_JPEG_SAMPLING samplingType, ref Int32 sourceComponents, ref Int32 stride, ref Int32 declaredStride, ref Int32 decodedWidth, ref Int32 decodedHeight, ref Int32 srcW) {
      Double tt = 0;
      if (source == null) {
         return false;
      }

      try {
         fixed (Byte* ps = &source.Buffer[source.Offset]) {
            Int32 w, components;
            Ipp_JPEG_SAMPLING sampling;
            Ipp_JPEG_COLOR color;
            Ipp_JPEG_MODE mode;

            Int32 srcWH = 0, srcHH = 0;

            Int32 result = JpegNativeMethods.ReadHeader(ps, source.Length, &srcWH, &srcHH, &components, &color, &sampling, &mode, &w);

            if (result != 0) {
               return false;
            }

            if (sampling == Ipp_JPEG_SAMPLING.UnknownYCbCr) {
               return false;
            }

            samplingType = sampling;
            sourceComponents = components;
            decodedWidth = srcWH;

            decodedHeight = srcHH;

            // srcW is the byte length of one packed row. stride holds the width and declaredStride
            // the height, each passed through AlignUp with 8, and these aligned sizes set the
            // color buffer length.
            srcW = BitMath.GetStride(srcWH, components * 8);

            stride = BitMath.AlignUp(srcWH, 8);

            declaredStride = BitMath.AlignUp(srcHH, 8);

            Byte[] buf;

            // The caller's buffer is reused only when its length equals height times row bytes;
            // otherwise a new one is allocated and handed back after decoding.
            if (decodedBuffer != null && decodedBuffer.Length == srcHH * srcW) {
               buf = decodedBuffer;
            } else {
               buf = new Byte[srcHH * srcW];
            }

            Int32 cbuflen = GetColorBufferLength(samplingType, stride, declaredStride, sourceComponents);

            if (cbuflen < 0) {
               return false;
            }

            if (decodedColorBuffer == null || decodedColorBuffer.Length != cbuflen) {
               decodedColorBuffer = new Byte[cbuflen];
            }

            // The native decoder writes this one-byte flag; a value of 0 selects the fallback
            // below.
            Byte[] colorconv = new Byte[1];

            fixed (Byte* pb = buf, pc = decodedColorBuffer, pcc = colorconv) {
               Byte* pBuffer = pb;
               Byte* pDecodedBuffer = pc;
               Int32 tempsrcw = srcW;
               result = JpegNativeMethods.Decode(ps, source.Length, 1, &pBuffer, &srcWH, &srcHH, &tempsrcw, &pDecodedBuffer, pcc, &tt);
            }

            // -666 counts as success alongside 0. Any other status returns false before
            // decodedBuffer is replaced.
            if (result != 0 && result != -666) {
               return false;
            }

            decodedBuffer = buf;
            // In the fallback, the packed 3-channel output is resized into scratch of the aligned
            // stride by declaredStride. The caller is then told it has three-component 4:4:4 data,
            // and the color planes are regenerated by BGR-to-YCbCr conversion.
            if (decodedBuffer != null && colorconv[0] == 0) {
               ErrorLog.GetLog("ErrorDecoder").LogDebug("Старый флаг. JPEG 6.1 не корректно продекодирован");
               Int32 len = BitMath.GetStride(stride, 3 * 8);
               Int32 newbuflen = len * declaredStride;
               if (_convertedBuffer == null || _convertedBuffer.Length != newbuflen) {
                  _convertedBuffer = new Byte[newbuflen];
               }
               ImageScaler.Resize(decodedBuffer, _convertedBuffer, 0, decodedWidth, decodedHeight, 3, BitMath.GetStride(decodedWidth, 3 * 8), stride, declaredStride, len, IppScaleQuality.Linear);
               sourceComponents = 3;
               samplingType = Ipp_JPEG_SAMPLING.YCbCr444;
               ImageColorConverter.ConvertBgrToYCbCr(_convertedBuffer, stride, declaredStride, ref decodedColorBuffer);
            }
         }
      } catch (Exception ex) {
         // Any ref outputs set before the failure keep their new values even though false is
         // returned.
         ErrorLog.GetLog("ErrorDecoder").LogInfoException(ex, "Ошибка при полном декодировании кадра JPEG");
         return false;
      }

      return true;
   }

   /// <summary>
   /// Unlike TryDecodeFrame, this allocates a fresh color buffer on every call and assigns it only
   /// on success. It passes a null packed-output pointer and mode 2.
   /// </summary>
   public virtual Boolean TryDecodeFrameRaw(IReferencedBytes source, ref Byte[] decodedColorBuffer, ref Ipp_JPEG_SAMPLING samplingType, ref Int32 sourceComponents, ref Int32 stride, ref Int32 declaredStride) {
      Double tt = 0;
      if (source == null) {
         return false;
      }

      try {
         fixed (Byte* ps = &source.Buffer[source.Offset]) {
            Int32 w, components;
            Ipp_JPEG_SAMPLING sampling;
            Ipp_JPEG_COLOR color;
            Ipp_JPEG_MODE mode;

            Int32 uiWidth = 0, uiHeight = 0;

            Int32 result = JpegNativeMethods.ReadHeader(ps, source.Length, &uiWidth, &uiHeight, &components, &color, &sampling, &mode, &w);

            if (result != 0) {
               return false;
            }

            if (sampling == Ipp_JPEG_SAMPLING.UnknownYCbCr) {
               return false;
            }

            samplingType = sampling;
            sourceComponents = components;
            Int32 srcW = BitMath.GetStride(uiWidth, sourceComponents * 8);
            stride = BitMath.AlignUp(uiWidth, 8);
            declaredStride = BitMath.AlignUp(uiHeight, 8);

            Int32 cbuflen = GetColorBufferLength(samplingType, stride, declaredStride, sourceComponents);

            if (cbuflen < 0) {
               return false;
            }

            Byte[] cbuf = new Byte[cbuflen];
            Byte[] colorconv = new Byte[1];
            fixed (Byte* pcb = cbuf, pcc = colorconv) {
               Byte* pDecodedBuffer = pcb;
               Byte* pBuffer = null;
               result = JpegNativeMethods.Decode(ps, source.Length, 2, &pBuffer, &uiWidth, &uiHeight, &srcW, &pDecodedBuffer, pcc, &tt);
            }

            if (result != 0 && result != -666) {
               return false;
            }

            // Here the flag is only logged; no fallback conversion follows.
            if (colorconv[0] == 0) {
               ErrorLog.GetLog("ErrorDecoder").LogDebug("Старый флаг. JPEG 6.1 не корректно продекодирован");
            }

            decodedColorBuffer = cbuf;
         }
      } catch (Exception ex) {
         ErrorLog.GetLog("ErrorDecoder").LogInfoException(ex, "Ошибка при ч/д кадра JPEG");

         return false;
      }

      return true;
   }

   /// <summary>
   /// Returns the byte count for the color planes, or -1 for sampling not handled here, which both
   /// callers turn into false.
   /// </summary>
   private static Int32 GetColorBufferLength(Ipp_JPEG_SAMPLING sampling, Int32 stride, Int32 declaredStride, Int32 components) {
      Int32 result;

      switch (sampling) {
         case Ipp_JPEG_SAMPLING.YCbCr444:
            result = stride * declaredStride * components;
            break;

         case Ipp_JPEG_SAMPLING.YCbCr422:
            // 4:2:2 is sized like 4:4:4, with one full plane per component.
            result = stride * declaredStride * components;
            break;

         case Ipp_JPEG_SAMPLING.YCbCr420:
            // Luma plus two quarter planes gives 1.5 times the area, and the remainder term rounds
            // odd products up. For example, an area of 192 gives 288, and an area of 3 gives 4 + 1
            // = 5.
            result = (stride * declaredStride) * 3 / 2 + (stride * declaredStride) * 3 % 2;
            break;

         case Ipp_JPEG_SAMPLING.YCbCr411:
            result = -1;
            break;

         default:
            result = -1;
            break;
      }

      return result;
   }
}
