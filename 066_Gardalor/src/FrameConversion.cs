/*
 * Static helpers that size output buffers and turn decoded YCbCr data into either BGR or three
 * full-resolution planes. Each converter first runs EnsureBufferSize on the frame's Data array and
 * records width, height and pixel format before filling it. That metadata is therefore already set
 * even if the fill later throws or reports failure. The planar upsamplers copy each subsampled
 * chroma byte over the block it covers, using unsafe pointers guarded by Int64 length checks.
 */
using System;
using Gardalor;

public unsafe static class FrameConversion {
   public static void EnsureBufferSize(Int32 width, Int32 height, McPixelFormats fmt, ref Byte[] buf) {
      Int32 len = BitMath.GetStride(width, PixelFormatInfo.GetBitsPerPixel(fmt)) * height;

      // An existing buffer is reused only when its length matches exactly; any other length is
      // replaced by a fresh zeroed array, and its old contents are lost.
      if (buf != null && buf.Length == len) {
         return;
      }

      buf = new Byte[len];
   }

   public static void ConvertFrame(DecodedFrame2 imageInformation, ref ConvertedFrame decodedImage) {
      // Only frames already in YCbCr420_To_BGR_Safe are accepted; any other format throws before
      // the output is touched.
      if (imageInformation.PixelFormat != McPixelFormats.YCbCr420_To_BGR_Safe) {
         throw new ArgumentOutOfRangeException("FramePixelFormat");
      }

      McPixelFormats fmt = McPixelFormats.YCbCr420_To_BGR_Safe;

      // Output dimensions come from the coded size passed through AlignSizeUp with 8, not from the
      // display size, so the output can be larger than the visible picture.
      Int32Size byteSize = BitMath.AlignSizeUp(imageInformation.CodedSize, 8);

      EnsureBufferSize(byteSize.Width, byteSize.Height, fmt, ref decodedImage.Data);

      decodedImage.AlignedWidth = byteSize.Width;
      decodedImage.AlignedHeight = byteSize.Height;
      decodedImage.PixelFormat = fmt;

      // Копирование окружающего фона в случаи, если размер исходного изображения не кратен размеру макроблока (16)
      Int32 srcW = imageInformation.DisplaySize.Width;
      Int32 srcH = imageInformation.DisplaySize.Height;
      Int32 srcStride = BitMath.GetStride(srcW, PixelFormatInfo.GetBitsPerPixel(imageInformation.PixelFormat));

      Int32 dstW = decodedImage.AlignedWidth;
      Int32 dstH = decodedImage.AlignedHeight;
      Int32 dstStride = BitMath.GetStride(dstW, PixelFormatInfo.GetBitsPerPixel(decodedImage.PixelFormat));

      // The source is described by display size and stride and the destination by aligned size and
      // stride, so this single call bridges the two layouts.
      ImageScaler.CopyWithPadding(
         imageInformation.ImageData,
         decodedImage.Data,
         0,
         srcW, srcH,
         srcStride,
         dstW, dstH, dstStride);
   }
   public static void ConvertYuv420ToBgr(Byte[] decodedBuffer, Int32 width, Int32 height, ref ConvertedFrame decodedImage) {
      McPixelFormats fmt = McPixelFormats.YCbCr420_To_BGR_Safe;

      EnsureBufferSize(width, height, fmt, ref decodedImage.Data);

      decodedImage.AlignedWidth = width;
      decodedImage.AlignedHeight = height;
      decodedImage.PixelFormat = fmt;

      Int32 result = YuvToBgrConverter.RawYuv420ToBgr(decodedBuffer, width, height, decodedImage.Data);

      // A nonzero status is only logged and no exception is raised, so the caller still gets the
      // frame with its metadata set.
      if (result != 0) {
         ErrorLog.ReportConversionError("YCbCr420_To_BGR_Safe");
      }
   }

   /// <summary>
   /// Expands planar 4:2:0 input into three planes of width*height bytes each: Y, then U, then V.
   /// The input is a Y plane followed by U and V planes of width*height/4 bytes each.
   /// </summary>
   public static void UpsampleYuv420Planar(Byte[] decodedBuffer, Int32 width, Int32 height, ref ConvertedFrame decodedImage) {
      McPixelFormats fmt = McPixelFormats.NV12;

      EnsureBufferSize(width, height, fmt, ref decodedImage.Data);

      decodedImage.AlignedWidth = width;
      decodedImage.AlignedHeight = height;
      decodedImage.PixelFormat = fmt;

      Byte[] targetBuffer = decodedImage.Data;

      Int32 yLen = width * height;
      Int32 uvLen = (width * height) >> 2;

      Int32 uvW = width >> 1;
      Int32 uvH = height >> 1;

      // Int64 keeps width*height from overflowing in the comparisons. These checks run after
      // EnsureBufferSize and the metadata writes.
      Int64 planeLength = (Int64)width * height;

      if (width < 0 || height < 0
         || decodedBuffer.Length < planeLength + (planeLength >> 2) * 2
         || targetBuffer.Length < planeLength * 3) {
         throw new ArgumentException("Размер буфера не соответствует размеру кадра");
      }

      System.Buffer.BlockCopy(decodedBuffer, 0, targetBuffer, 0, yLen);

      // Source U starts after luma and source V after U; target U starts at width*height and
      // target V at 2*width*height.
      fixed (Byte* pSU = &decodedBuffer[yLen], pSV = &decodedBuffer[yLen + uvLen],
         pTU = &targetBuffer[yLen], pTV = &targetBuffer[yLen << 1]) {
         // Each chroma byte (i, j) fills the 2x2 block at rows 2i and 2i+1, columns 2j and 2j+1.
         // For example, with width 4, byte (0, 1) goes to offsets 2, 3, 6 and 7 of its target
         // plane.
         for (Int32 i = 0; i < uvH; i++) {
            for (Int32 j = 0; j < uvW; j++) {
               Byte u = *(pSU + j + i * uvW);
               Byte v = *(pSV + j + i * uvW);

               *(pTU + ((((j << 1)) + ((i << 1)) * width))) = u;
               *(pTU + ((((j << 1) + 1) + ((i << 1)) * width))) = u;

               *(pTU + ((((j << 1)) + (((i << 1) + 1) * width)))) = u;
               *(pTU + ((((j << 1) + 1) + (((i << 1) + 1) * width)))) = u;

               *(pTV + ((((j << 1)) + ((i << 1)) * width))) = v;
               *(pTV + ((((j << 1) + 1) + ((i << 1)) * width))) = v;

               *(pTV + ((((j << 1)) + (((i << 1) + 1) * width)))) = v;
               *(pTV + ((((j << 1) + 1) + (((i << 1) + 1) * width)))) = v;
            }
         }
      }
   }

   public static Int32 ConvertJpegSamplingToBgr(Byte[] jpegBuf, Ipp_JPEG_SAMPLING sampling, Int32 components, Int32 width, Int32 height, Byte[] decodedBuf) {
      if (sampling == Ipp_JPEG_SAMPLING.YCbCr444 && components == 3) {
         return JpegNativeMethods.YCbCr444ToBgr(jpegBuf, width, height, decodedBuf);
      } else if (sampling == Ipp_JPEG_SAMPLING.YCbCr422 && components == 3) {
         return JpegNativeMethods.YCbCr422ToBgr(jpegBuf, width, height, decodedBuf);
      } else if (sampling == Ipp_JPEG_SAMPLING.YCbCr444 && components == 1) {
         return JpegNativeMethods.GrayToBgr(jpegBuf, width, height, decodedBuf);
      } else {
         // Any combination other than three-component 4:4:4 or 4:2:2, or one-component 4:4:4,
         // returns -1 without writing decodedBuf. Otherwise the native status is returned.
         return -1;
      }
   }

   /// <summary>
   /// Produces three full-resolution planes (Y, Cb, Cr, each width*height bytes) by duplicating
   /// subsampled chroma. Combinations not handled below return with decodedBuf unchanged.
   /// </summary>
   public static void UpsampleJpegPlanes(Byte[] jpegBuf, Ipp_JPEG_SAMPLING sampling, Int32 components, Int32 width, Int32 height, Byte[] decodedBuf) {
      Int32 len = width * height;
      Int32 uvLen = (width * height) >> 2;

      Int32 uvW = width >> 1;
      Int32 uvH = height >> 1;

      if (sampling == Ipp_JPEG_SAMPLING.YCbCr444 && components == 3) {
         // This data is already full resolution, so the whole source is copied; this branch checks
         // no lengths.
         System.Buffer.BlockCopy(jpegBuf, 0, decodedBuf, 0, jpegBuf.Length);
         return;
      }

      if (sampling == Ipp_JPEG_SAMPLING.YCbCr444 && components == 1) {
         System.Buffer.BlockCopy(jpegBuf, 0, decodedBuf, 0, len);

         // For grayscale, bytes len to 3*len are set to 128, the neutral 8-bit chroma value, so
         // the result decodes as gray.
         for (Int32 i = len * 3, j = len; j < i; j++) {
            decodedBuf[j] = 128;
         }

         return;
      }

      Int64 planeLength = (Int64)width * height;

      if (sampling == Ipp_JPEG_SAMPLING.YCbCr422 && components == 3) {
         // 4:2:2 input holds luma plus two chroma planes of half width and full height, hence the
         // source minimum of 2*width*height.
         if (width < 0 || height < 0
            || jpegBuf.Length < planeLength * 2
            || decodedBuf.Length < planeLength * 3) {
            throw new ArgumentException("Размер буфера не соответствует размеру кадра");
         }

         System.Buffer.BlockCopy(jpegBuf, 0, decodedBuf, 0, len);

         fixed (Byte* ms = &jpegBuf[len], ms2 = &jpegBuf[len + len / 2],
            md = &decodedBuf[len], md2 = &decodedBuf[len << 1]) {
            // Every row is kept and each chroma byte is doubled horizontally. For example, with
            // width 4, byte j = 1 of row i goes to columns 2 and 3 of that row.
            for (Int32 i = 0; i < height; i++) {
               for (Int32 j = 0; j < uvW; j++) {
                  Byte bu = *(ms + j + i * uvW);

                  *(md + ((j << 1)) + i * width) = bu;
                  *(md + ((j << 1) + 1) + i * width) = bu;

                  Byte bv = *(ms2 + j + i * uvW);

                  *(md2 + ((j << 1)) + i * width) = bv;
                  *(md2 + ((j << 1) + 1) + i * width) = bv;
               }
            }
         }

         return;
      }

      if (sampling == Ipp_JPEG_SAMPLING.YCbCr420 && components == 3) {
         if (width < 0 || height < 0
            || jpegBuf.Length < planeLength + (planeLength >> 2) * 2
            || decodedBuf.Length < planeLength * 3) {
            throw new ArgumentException("Размер буфера не соответствует размеру кадра");
         }

         System.Buffer.BlockCopy(jpegBuf, 0, decodedBuf, 0, len);

         fixed (Byte* ms = &jpegBuf[len], ms2 = &jpegBuf[len + uvLen],
            md = &decodedBuf[len], md2 = &decodedBuf[len << 1]) {
            // Each Cb and Cr byte is spread over a 2x2 block, the same mapping as
            // UpsampleYuv420Planar.
            for (Int32 i = 0; i < uvH; i++) {
               for (Int32 j = 0; j < uvW; j++) {
                  Byte tmpU = *(ms + j + i * uvW);

                  *(md + ((((j << 1)) + (((i << 1)) * width)))) = tmpU;
                  *(md + ((((j << 1) + 1) + (((i << 1)) * width)))) = tmpU;

                  *(md + ((((j << 1)) + (((i << 1) + 1) * width)))) = tmpU;
                  *(md + ((((j << 1) + 1) + (((i << 1) + 1) * width)))) = tmpU;

                  Byte tmpV = *(ms2 + j + i * uvW);

                  *(md2 + ((((j << 1)) + (((i << 1)) * width)))) = tmpV;
                  *(md2 + ((((j << 1) + 1) + (((i << 1)) * width)))) = tmpV;

                  *(md2 + ((((j << 1)) + (((i << 1) + 1) * width)))) = tmpV;
                  *(md2 + ((((j << 1) + 1) + (((i << 1) + 1) * width)))) = tmpV;
               }
            }
         }

         return;
      }
   }
}
