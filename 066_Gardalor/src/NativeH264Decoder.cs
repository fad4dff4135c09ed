/*
 * Wraps a native H.264 frame decoder that returns Y, U, V and A plane pointers, which stay
 * allocated until ReleaseFrame is called. Decode first releases the previous frame through Reset,
 * then stores the new pointers and aligned sizes for a later release. Reset, Dispose and the
 * finalizer all release through the same lock-guarded path, and _hasFrame tells whether pointers
 * are currently held.
 */
using System;
using Gardalor;
using Gardalor.Decoders.PlatformInvoke;

internal unsafe class NativeH264Decoder: DecoderBase, IDisposable {
   private readonly IppDeinterlacingMethod _deinterlacingMethod;

   private Boolean _hasFrame;
   private Boolean _disposed;

   /// <summary>
   /// Holds the buffer last passed to Decode, which is the input given to the native call, not
   /// output from it.
   /// </summary>
   private Byte[] _decodedData;

   private Int32 _lumaLength;
   private Int32 _chromaLength;

   public override Boolean HasFrame {
      get {
         return _hasFrame;
      }
   }

   public override Byte[] DecodedData {
      get {
         return _decodedData;
      }
   }

   /// <summary>
   /// These are valid only while _hasFrame is true; Reset hands them back to ReleaseFrame.
   /// </summary>
   private IntPtr _pY = IntPtr.Zero;
   private IntPtr _pU = IntPtr.Zero;
   private IntPtr _pV = IntPtr.Zero;
   private IntPtr _pA = IntPtr.Zero;

   private readonly Object _syncRoot = new Object();

   public NativeH264Decoder(IppDeinterlacingMethod method = IppDeinterlacingMethod.Weave) {
      _deinterlacingMethod = method;
      PixelFormat = McPixelFormats.YCbCr420_To_BGR_Safe;
   }

   /// <summary>
   /// Декодировать сжатные байты в массив байтов указанного пиксельного формата
   /// </summary>
   /// <param name="decodedBuffer">Буфер, куда декодируются байты</param>
   public override Int32 Decode(Byte[] decodedBuffer) {
      // The lock is reentrant, so the nested Reset call takes it again without blocking.
      lock (_syncRoot) {
         _decodedData = decodedBuffer;

         // При перекодировании последнего декодированного кадра телевизионный фильтр отваливается
         // Возможно глюк IPP
         // см. баг 30178
         Reset();

         IntPtr pY = IntPtr.Zero;
         IntPtr pU = IntPtr.Zero;
         IntPtr pV = IntPtr.Zero;
         IntPtr pA = IntPtr.Zero;

         Int32 result;

         fixed (Byte* p = decodedBuffer) {
            result = H264NativeMethods.DecodeFrame(p, (UInt32)decodedBuffer.Length, &pY, &pU, &pV, &pA, _deinterlacingMethod);
         }

         // On failure, _hasFrame stays false because Reset already cleared it, and the size
         // properties keep their previous values.
         if (result == 0) {
            BytesPerLine = H264NativeMethods.GetPlaneWidth(&pY);
            Int32 planeHeight = H264NativeMethods.GetPlaneHeight(&pY);
            Width = BitMath.AlignUp(BytesPerLine, 8);
            Height = BitMath.AlignUp(planeHeight, 8);
            // Example: Width 1920 and Height 1088 give a luma length of 2,088,960 and a chroma
            // length of 522,240.
            _lumaLength = Width * Height;
            _chromaLength = _lumaLength >> 2;

            // Это все записываем для последующего освобождения ресурсов
            _pY = pY;
            _pU = pU;
            _pV = pV;
            _pA = pA;

            _hasFrame = true;
         }

         return result;
      }
   }

   ~NativeH264Decoder() {
      Dispose(disposing: false);
   }

   public override void Reset() {
      lock (_syncRoot) {
         if (_hasFrame) {
            // Locals are used because a field of a movable object cannot have its address taken
            // without pinning. Whatever ReleaseFrame leaves in them is written back.
            IntPtr pY = _pY;
            IntPtr pU = _pU;
            IntPtr pV = _pV;
            IntPtr pA = _pA;

            H264NativeMethods.ReleaseFrame(&pY, &pU, &pV, &pA);

            _pY = pY;
            _pU = pU;
            _pV = pV;
            _pA = pA;

            _hasFrame = false;
         }
      }
   }

   public void Dispose() {
      Dispose(disposing: true);
      GC.SuppressFinalize(this);
   }

   private void Dispose(Boolean disposing) {
      if (!_disposed) {
         try {
            // Errors are logged rather than thrown, and _disposed is set either way, so a second
            // call does nothing.
            Reset();
         } catch (Exception ex) {
            ErrorLog.LogError(ex, "Ошибка в очистке ресурсов альтернативноего H264 декодера. Попробуйте выбрать основной декодер для данного потока.");
         }

         _disposed = true;
      }
   }

   /// <summary>
   /// Asks the native side for the frame size of the bytes from offsetInBytes onward, passing the
   /// current luma pointer. w and h change only when the result is 0.
   /// </summary>
   private Int32 ParseFrameSize(Byte[] compressedBuffer, Int32 offsetInBytes, ref Int32 w, ref Int32 h) {
      IntPtr pSrc = _pY;

      Int32[] iw = new Int32[1];
      Int32[] ih = new Int32[1];

      Int32 result;

      fixed (Byte* p = compressedBuffer) {
         fixed (Int32* pw = iw, ph = ih) {
            result = H264NativeMethods.GetFrameSize(p + offsetInBytes, (UInt32)(compressedBuffer.Length - offsetInBytes), &pSrc, pw, ph);
         }
      }

      if (result == 0) {
         w = iw[0];
         h = ih[0];
      }

      return result;
   }

}
