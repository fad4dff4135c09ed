/*
 * Decodes MPEG-4 video by two routes. Mpeg4WithDelayDecoder drives a native library directly:
 * Configure opens native handles under a lock and sizes its buffers from the reported frame size.
 * Each decode call pins the input, a fresh YUV 4:2:0 output buffer and normally the previously
 * decoded buffer, and on success keeps the new buffer as _lastYuvData for the next call and for
 * the preview. The WithFlag variants also keep an end flag from the native call, which the next
 * output-only flagged decode uses to pick its reference buffer. CloseNativeDecoder releases the
 * handles and is run by Configure and Dispose, while Mpeg4DecoderAdapter forwards every call to an
 * IppVideoDecoder built for MPEG-4.
 */
using Gardalor;
using System;
using Gardalor.PlatformInvoke.FFmpeg;
using System.Runtime.InteropServices;

/// <summary>
/// Keeps the previous decoded YUV frame between calls and hands it back to the native decoder
/// together with the next packet.
/// </summary>
internal class Mpeg4WithDelayDecoder : VideoDecoderBase, IDisposable
{
    /// <summary>
    /// In DecodeFrameIntoOutputWithFlag, passed to the native call in place of the previous frame
    /// when the last stored end flag is 1 and this array is not null.
    /// </summary>
    private byte[] _keyFramePattern;
    /// <summary>
    /// Configuration bytes from the last Configure call, exposed as Payload even when that call
    /// failed.
    /// </summary>
    private byte[] _h264SpsPpsPattern;

    /// <summary>
    /// Luma plane size in bytes: line-size width times line-size height.
    /// </summary>
    private int _whLength;
    /// <summary>
    /// A quarter of _whLength, the size of one chroma plane in YUV 4:2:0, so six of these make a
    /// whole frame.
    /// </summary>
    private int _halfWhLength;

    /// <summary>
    /// True only between a successful Configure and CloseNativeDecoder; CloseNativeDecoder releases
    /// nothing while it is false.
    /// </summary>
    private bool _isValid;

    /// <summary>
    /// When true, previews come from the full decoded frame, and the output-only methods delegate
    /// to the full decode methods; volatile so a write from another thread is seen by the next
    /// read.
    /// </summary>
    private volatile bool _convertDecodedFrame;

    /// <summary>
    /// Scratch frame for the output-only methods when they delegate to a full decode; reusing it
    /// lets CopyDecodedFrame keep its array when the size stays the same.
    /// </summary>
    private DecodedFrame2 _internalFrame;

    private bool _disposed;

    /// <summary>
    /// Last successfully decoded YUV 4:2:0 frame; passed back as the previous buffer and used for
    /// previews; Configure resets it to null.
    /// </summary>
    private byte[] _lastYuvData;
    /// <summary>
    /// End flag from the last successful flagged decode.
    /// </summary>
    private byte _lastDataEnd;

    public override byte[] Payload { get { return _h264SpsPpsPattern; } }

    public override bool IsConfigured { get { return _isValid; } }

    /// <summary>
    /// Блокировка доступа к внутренним данным декодера из разных потоков
    /// </summary>
    private readonly object _locker = new object();

    /// <summary>
    /// Native handles, written only by Configure and CloseNativeDecoder.
    /// </summary>
    private IntPtr _pCodec = IntPtr.Zero;
    private IntPtr _pCodecContext = IntPtr.Zero;
    private IntPtr _pInFrame = IntPtr.Zero;
    private IntPtr _pOutFrame = IntPtr.Zero;
    private IntPtr _pPacket = IntPtr.Zero;
    private IntPtr _pSwsContext = IntPtr.Zero;

    public Mpeg4WithDelayDecoder()
    {
        // CopyDecodedFrame stamps this format on every decoded frame.
        base._glDstFormat = McPixelFormats.YUV420Planar;
    }

    /// <summary>
    /// Освобождает ресурсы, занятые Mpeg4WithDelayDecoder.
    /// </summary>
    ~Mpeg4WithDelayDecoder()
    {
        // Dispose(bool) ignores its argument, so the finalizer closes the native decoder the same
        // way Dispose does.
        Dispose(false);
    }

    /// <summary>
    /// Освобождает ресурсы, занятые Mpeg4WithDelayDecoder.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Инициализирует декодер
    /// </summary>
    /// <param name="h264SpsPpsPattern">Массив, содержащий любой из ключевых кадров.</param>
    /// <returns>Код ошибки</returns>
    public override unsafe int Configure(byte[] h264SpsPpsPattern)
    {
        lock (_locker)
        {
            // Stored before initialization, so Payload shows the new bytes even if initialization
            // fails.
            _h264SpsPpsPattern = h264SpsPpsPattern;

            // Releases any earlier handles and clears _isValid, so a failed initialization leaves
            // the decoder unconfigured; the lock is reentrant, so the nested lock inside does not
            // block.
            CloseNativeDecoder();

            // The native call writes the handles into these locals; they reach the fields only
            // when it returns 0.
            IntPtr pCodec = IntPtr.Zero;
            IntPtr pCodecContext = IntPtr.Zero;
            IntPtr pInFrame = IntPtr.Zero;
            IntPtr pOutFrame = IntPtr.Zero;
            IntPtr pPacket = IntPtr.Zero;
            IntPtr pSwsContext = IntPtr.Zero;

            int ret;
            // A null pattern throws on its Length before the native call, after the old decoder
            // has already been closed.
            fixed (byte* pPattern = h264SpsPpsPattern)
            {
                ret = Mpeg4NativeLibrary.InitializeDecoder(pPattern, (uint)h264SpsPpsPattern.Length, &pCodec, &pCodecContext, &pInFrame, &pOutFrame, &pPacket, &pSwsContext);
            }

            if (ret == 0)
            {
                _frameWidth = Mpeg4NativeLibrary.ReturnWidth(&pCodecContext);
                _frameHeight = Mpeg4NativeLibrary.ReturnHeight(&pCodecContext);
                // Line sizes are the frame size passed through BitMath.Align with 8; all buffer
                // sizes below use them, not the raw frame size.
                _lineSizeWidth = BitMath.Align(_frameWidth, 8);
                _lineSizeHeight = BitMath.Align(_frameHeight, 8);
                Mpeg4NativeLibrary.PrepareOutFrame(&pOutFrame);
                // With line sizes 640 and 480, _whLength is 307200 and _halfWhLength is 76800, so
                // a full frame is 76800 * 6 = 460800 bytes.
                _whLength = _lineSizeWidth * _lineSizeHeight;
                _halfWhLength = _whLength >> 2;
                // The first decode after a reconfigure starts from a zeroed buffer of the new
                // size, not a frame of the old size.
                _lastYuvData = null;
                _pCodec = pCodec;
                _pCodecContext = pCodecContext;
                _pInFrame = pInFrame;
                _pOutFrame = pOutFrame;
                _pPacket = pPacket;
                _pSwsContext = pSwsContext;
                _isValid = true;
            }

            return ret;
        }
    }

    /// <summary>
    /// Full decode: on native result 0 it copies the native output into decodedFrame, builds the
    /// preview and flags PreviewFrame; returns whether the result was 0.
    /// </summary>
    public override unsafe bool DecodeFrame(IReferencedBytes data, ref VideoRequiredTypes frameRequired, ref DecodedFrame2 decodedFrame, ref ConvertedFrame previewFrame, Int32Size resolution)
    {
        // The handles are copied into locals because their addresses go to the native call, and a
        // field of a class instance can't have its address taken without pinning.
        IntPtr pCodec = _pCodec,
            pCodecContext = _pCodecContext,
            pInFrame = _pInFrame,
            pPacket = _pPacket,
            pSwsContext = _pSwsContext;

        byte* pResult;
        uint resultLength;

        short[] intBuffer = new short[_whLength];
        // New output buffer holding one whole YUV 4:2:0 frame; it becomes _lastYuvData only on
        // success.
        byte[] dataBuffer = new byte[_halfWhLength * 6];

        byte[] dataBuff = _lastYuvData;

        // With no previous frame, a zero-filled buffer of frame size stands in as the reference.
        if (dataBuff == null)
        {
            dataBuff = new byte[_lineSizeWidth * _lineSizeHeight * 3 / 2];
        }

        int ret;
        // The end flag is written here but discarded.
        fixed (byte* pFlag = new byte[1])
        fixed (byte* pData = &data.Buffer[data.Offset], pDataBuff = dataBuffer, pDataBuff2 = &dataBuff[0])
        fixed (short* pIntBuff = intBuffer)
        {
            // Indexing data.Buffer at data.Offset requires Offset to be a valid index, so an empty
            // buffer throws before decoding; mode argument 1 here, 2 in the output-only paths.
            ret = Mpeg4NativeLibrary.DecodeYuv(pData, (uint)data.Length, &pCodec, &pCodecContext, &pInFrame, &pPacket, &pSwsContext, &pResult, &resultLength, 1, pIntBuff, pDataBuff, pDataBuff2, pFlag);
        }

        if (ret == 0)
        {
            // Must run before ConvertPreview, which reads _lastYuvData when _convertDecodedFrame
            // is false.
            _lastYuvData = dataBuffer;
            CopyDecodedFrame(pResult, resultLength, ref decodedFrame);
            ConvertPreview(ref decodedFrame, ref previewFrame);
            frameRequired |= VideoRequiredTypes.PreviewFrame;
        }

        return ret == 0;
    }

    /// <summary>
    /// Same as DecodeFrame, but also keeps the end flag the native call writes.
    /// </summary>
    public override unsafe bool DecodeFrameWithFlag(IReferencedBytes data, ref VideoRequiredTypes frameRequired, ref DecodedFrame2 decodedFrame, ref ConvertedFrame previewFrame, Int32Size resolution)
    {
        IntPtr pCodec = _pCodec,
            pCodecContext = _pCodecContext,
            pInFrame = _pInFrame,
            pPacket = _pPacket,
            pSwsContext = _pSwsContext;

        byte* pResult;
        uint resultLength;

        short[] intBuffer = new short[_whLength];
        byte[] dataBuffer = null;
        byte[] dataBuff = _lastYuvData;

        if (dataBuff == null)
        {
            dataBuff = new byte[_lineSizeWidth * _lineSizeHeight * 3 / 2];
        }

        byte[] dataEndFlag = new byte[1];
        int ret;
        fixed (byte* pFlag = dataEndFlag)
        fixed (short* pIntBuff = intBuffer)
        {
            dataBuffer = new byte[_halfWhLength * 6];
            fixed (byte* pData = &data.Buffer[data.Offset], pDataBuff = dataBuffer, pDataBuff2 = dataBuff)
            {
                ret = Mpeg4NativeLibrary.DecodeYuv(pData, (uint)data.Length, &pCodec, &pCodecContext, &pInFrame, &pPacket, &pSwsContext, &pResult, &resultLength, 1, pIntBuff, pDataBuff, pDataBuff2, pFlag);
            }
        }

        if (ret == 0)
        {
            _lastYuvData = dataBuffer;
            // Read only by DecodeFrameIntoOutputWithFlag to pick the next reference buffer.
            _lastDataEnd = dataEndFlag[0];
            CopyDecodedFrame(pResult, resultLength, ref decodedFrame);
            ConvertPreview(ref decodedFrame, ref previewFrame);
            frameRequired |= VideoRequiredTypes.PreviewFrame;
        }
        if (ret == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Output-only decode: fills only the preview, by upsampling the last good YUV frame, and never
    /// touches a DecodedFrame2 unless it delegates.
    /// </summary>
    public override unsafe bool DecodeFrameIntoOutput(IReferencedBytes data, ref VideoRequiredTypes frameRequired, ref ConvertedFrame previewFrame)
    {
        if (_convertDecodedFrame)
        {
            // Delegates to the full decode with the shared scratch frame.
            return DecodeFrame(data, ref frameRequired, ref _internalFrame, ref previewFrame, Int32Size.Empty);
        }

        IntPtr pCodec = _pCodec,
            pCodecContext = _pCodecContext,
            pInFrame = _pInFrame,
            pPacket = _pPacket,
            pSwsContext = _pSwsContext;

        byte* pResult;
        uint resultLength;

        short[] intBuffer = new short[8];
        byte[] dataBuffer = new byte[_halfWhLength * 6];
        byte[] dataBuff = _lastYuvData;

        if (dataBuff == null)
        {
            dataBuff = new byte[_lineSizeWidth * _lineSizeHeight * 3 / 2];
        }

        int ret;
        fixed (byte* pFlag = new byte[1])
        fixed (byte* pData = &data.Buffer[data.Offset], pDataBuff = dataBuffer, pDataBuff2 = &dataBuff[0])
        fixed (short* pIntBuff = intBuffer)
        {
            // pResult and resultLength are not read afterwards in this path.
            ret = Mpeg4NativeLibrary.DecodeYuv(pData, (uint)data.Length, &pCodec, &pCodecContext, &pInFrame, &pPacket, &pSwsContext, &pResult, &resultLength, 2, pIntBuff, pDataBuff, pDataBuff2, pFlag);
        }

        if (ret == 0)
        {
            _lastYuvData = dataBuffer;
        }

        // The preview is built from _lastYuvData even when decoding failed, so the caller still
        // sees the last good frame; frameRequired is flagged whenever such a frame exists.
        if (_lastYuvData != null)
        {
            FrameConversion.UpsampleYuv420Planar(_lastYuvData, _lineSizeWidth, _lineSizeHeight, ref previewFrame);
            frameRequired |= VideoRequiredTypes.PreviewFrame;
        }

        if (ret == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Output-only decode that also keeps and uses the end flag.
    /// </summary>
    public override unsafe bool DecodeFrameIntoOutputWithFlag(IReferencedBytes data, ref VideoRequiredTypes frameRequired, ref ConvertedFrame previewFrame)
    {
        if (_convertDecodedFrame)
        {
            return DecodeFrameWithFlag(data, ref frameRequired, ref _internalFrame, ref previewFrame, Int32Size.Empty);
        }

        IntPtr pCodec = _pCodec,
            pCodecContext = _pCodecContext,
            pInFrame = _pInFrame,
            pPacket = _pPacket,
            pSwsContext = _pSwsContext;

        byte* pResult;
        uint resultLength;

        short[] intBuffer = new short[_whLength];
        byte[] dataBuffer = null;
        byte[] dataBuff = _lastYuvData;

        if (dataBuff == null)
        {
            dataBuff = new byte[_lineSizeWidth * _lineSizeHeight * 3 / 2];
        }

        // After a successful flagged decode stored flag 1, the key frame pattern, when set, is
        // passed as the reference instead of the last frame.
        if (_lastDataEnd == 1 && _keyFramePattern != null)
        {
            dataBuff = _keyFramePattern;
        }

        byte[] dataEndFlag = new byte[1];
        int ret;
        fixed (byte* pFlag = dataEndFlag)
        fixed (short* pIntBuff = intBuffer)
        {
            dataBuffer = new byte[_halfWhLength * 6];
            fixed (byte* pData = &data.Buffer[data.Offset], pDataBuff = dataBuffer, pDataBuff2 = dataBuff)
            {
                ret = Mpeg4NativeLibrary.DecodeYuv(pData, (uint)data.Length, &pCodec, &pCodecContext, &pInFrame, &pPacket, &pSwsContext, &pResult, &resultLength, 2, pIntBuff, pDataBuff, pDataBuff2, pFlag);
            }
        }

        if (ret == 0)
        {
            // The buffer and flag change only on success, so after a failure the next call makes
            // the same reference choice.
            _lastYuvData = dataBuffer;
            _lastDataEnd = dataEndFlag[0];
        }

        if (_lastYuvData != null)
        {
            FrameConversion.UpsampleYuv420Planar(_lastYuvData, _lineSizeWidth, _lineSizeHeight, ref previewFrame);
            frameRequired |= VideoRequiredTypes.PreviewFrame;
        }

        if (ret == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reuses the frame's array when its length equals resultLength, so consecutive frames of one
    /// size allocate nothing; sizes are the raw frame size, not the aligned line sizes.
    /// </summary>
    private unsafe void CopyDecodedFrame(byte* pResult, uint resultLength, ref DecodedFrame2 decodedFrame)
    {
        if (decodedFrame.ImageData == null || decodedFrame.ImageData.Length != resultLength)
        {
            decodedFrame.ImageData = new byte[(int)resultLength];
        }

        Marshal.Copy((IntPtr)pResult, decodedFrame.ImageData, 0, decodedFrame.ImageData.Length);
        decodedFrame.DisplaySize = new Int32Size(_frameWidth, _frameHeight);
        decodedFrame.CodedSize = new Int32Size(_frameWidth, _frameHeight);
        decodedFrame.PixelFormat = _glDstFormat;
    }

    /// <summary>
    /// Converts either the full decoded frame or the last YUV buffer at aligned line sizes into a
    /// BGR preview, depending on _convertDecodedFrame.
    /// </summary>
    private void ConvertPreview(ref DecodedFrame2 decodedFrame, ref ConvertedFrame previewFrame)
    {
        if (_convertDecodedFrame)
        {
            FrameConversion.ConvertFrame(decodedFrame, ref previewFrame);
        }
        else
        {
            FrameConversion.ConvertYuv420ToBgr(_lastYuvData, _lineSizeWidth, _lineSizeHeight, ref previewFrame);
        }
    }

    public override unsafe void CloseNativeDecoder()
    {
        lock (_locker)
        {
            if (_isValid)
            {
                // Passed by address so the native release can overwrite the handles; whatever it
                // leaves is written back to the fields.
                IntPtr pCodec = _pCodec,
                    pCodecContext = _pCodecContext,
                    pInFrame = _pInFrame,
                    pOutFrame = _pOutFrame,
                    pPacket = _pPacket,
                    pSwsContext = _pSwsContext;

                Mpeg4NativeLibrary.UninitializeDecoder(&pCodec, &pCodecContext, &pInFrame, &pOutFrame, &pPacket, &pSwsContext);

                _pCodec = pCodec;
                _pCodecContext = pCodecContext;
                _pInFrame = pInFrame;
                _pOutFrame = pOutFrame;
                _pPacket = pPacket;
                _pSwsContext = pSwsContext;

                // Makes a second close a no-op until the next successful Configure.
                _isValid = false;
            }
        }
    }

    /// <summary>
    /// Освобождает все ресурсы, используемые Mpeg4WithDelayDecoder.
    /// </summary>
    /// <param name="disposing">если <c>true</c>, то освобождает как управляемые так и неуправляемые ресурсы; если <c>false</c>, то освобождаются только неуправляемые ресурсы.</param>
    private void Dispose(bool disposing)
    {
        // Runs once: a failed release is logged rather than rethrown, so it cannot escape from the
        // finalizer, and _disposed is set either way.
        if (!_disposed)
        {
            try
            {
                CloseNativeDecoder();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteException(ex, "Ошибка в очистке ресурсов Mpeg4 декодера. Попробуйте для данного потока использовать альтернативный декодер");
            }

            _disposed = true;
        }
    }
}

/// <summary>
/// Thin wrapper: every member forwards to an IppVideoDecoder set up for MPEG-4.
/// </summary>
internal class Mpeg4DecoderAdapter : DecoderBase, IDisposable
{
    private readonly IppVideoDecoder _decodingCore;

    public override byte[] Payload
    {
        get
        {
            return _decodingCore.SpecInitData;
        }
    }

    public override bool IsConfigured
    {
        get { return _decodingCore.IsInitialized; }
    }

    public Mpeg4DecoderAdapter(McPixelFormats pixelFormat, IppScaleQuality scaleQuality, Int32Size previewSize)
    {
        // Only YUV420Planar, RGB and BGR are accepted; any other format throws before the core is
        // created.
        if (pixelFormat != McPixelFormats.YUV420Planar && pixelFormat != McPixelFormats.RGB && pixelFormat != McPixelFormats.BGR)
        {
            throw new ArgumentException(string.Format("use pixel formats: {0} or {1} or {2}", McPixelFormats.YUV420Planar, McPixelFormats.RGB, McPixelFormats.BGR));
        }
        _decodingCore = new IppVideoDecoder(FFmpegCodecId.Mpeg4, pixelFormat, scaleQuality, previewSize);
    }

    public override int Configure(byte[] h264SpsPpsPattern)
    {
        return _decodingCore.InitializeWithSpec(h264SpsPpsPattern);
    }

    public override bool DecodeFrame(IReferencedBytes data, ref VideoRequiredTypes frameRequired, ref DecodedFrame2 decodedFrame, ref ConvertedFrame previewFrame, Int32Size resolution)
    {
        return _decodingCore.TryDecodeFrame(data, ref frameRequired, ref decodedFrame, ref previewFrame, resolution);
    }

    /// <summary>
    /// Calls the same method as DecodeFrame; no end flag is tracked here.
    /// </summary>
    public override bool DecodeFrameWithFlag(IReferencedBytes data, ref VideoRequiredTypes frameRequired, ref DecodedFrame2 decodedFrame, ref ConvertedFrame previewFrame, Int32Size resolution)
    {
        return _decodingCore.TryDecodeFrame(data, ref frameRequired, ref decodedFrame, ref previewFrame, resolution);
    }

    public override bool TryCopyFrame(ref byte[] buffer, ref int length, Int32Size size)
    {
        // Copies always request BGR, whatever format the constructor was given.
        return _decodingCore.TryCopyFrame(ref buffer, ref length, size, McPixelFormats.BGR);
    }

    public override void CloseNativeDecoder()
    {
        _decodingCore.ReleaseDecoder();
    }

    /// <summary>
    /// Disposes only the core; this class has no finalizer of its own.
    /// </summary>
    public void Dispose()
    {
        _decodingCore.Dispose();
    }
}
