/*
 * Wraps one native decoder handle from IppDecoderNative for one codec. Output format, scaling
 * quality and an optional output size are fixed at construction. An Initialize method must succeed
 * first: under a lock shared by all instances it frees any previous decoder, creates a new one,
 * passes the extradata and keeps the handle only on status 0. TryDecodeFrame then decodes one
 * packet into caller-owned DecodedFrame2 and ConvertedFrame, reusing arrays whose sizes match, and
 * TryCopyFrame copies the current output again. ReleaseDecoder, Dispose and the finalizer free the
 * handle.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Frames.Sound;
using Gardalor.PlatformInvoke.FFmpeg;

/// <summary>Декодер видеопотока.</summary>
internal class IppVideoDecoder : IDisposable
{
    private const int MaxPlanes = 8;

    /// <summary>
    /// Three-element extradata used by InitializeDefault; being static, one array is shared by
    /// every instance and pinned on each such call.
    /// </summary>
    private static readonly byte[] EmptySpecInitData = new byte[3];
    /// <summary>
    /// Static, so initialization and release of all decoders in the process are serialized, not
    /// only calls on one instance.
    /// </summary>
    private static readonly object InstanceLock = new object();

    /// <summary>
    /// True only between a successful initialization and the next release; ReleaseDecoder frees the
    /// handle only when it is set.
    /// </summary>
    public bool IsInitialized { get; private set; }

    public byte[] SpecInitData { get; private set; }

    private bool disposed;

    private readonly FFmpegCodecId codecID;
    private readonly McPixelFormats requiredFormat;
    private readonly IppScaleQuality scaleQuality;
    private readonly Int32Size requiredFrameSize;

    /// <summary>
    /// Native decoder handle; IntPtr.Zero before a successful initialization and after release,
    /// which TryCopyFrame checks.
    /// </summary>
    private IntPtr instance = IntPtr.Zero;

    public IppVideoDecoder(FFmpegCodecId codecID, McPixelFormats requiredFormat, IppScaleQuality scaleQuality, Int32Size requiredFrameSize)
    {
        this.codecID = codecID;
        this.requiredFormat = requiredFormat;
        this.scaleQuality = scaleQuality;
        this.requiredFrameSize = requiredFrameSize;
    }

    /// <summary>
    /// DoDispose ignores its flag, so a decoder that was never disposed is still freed here.
    /// </summary>
    ~IppVideoDecoder()
    {
        DoDispose(false);
    } //~IppVideoDecoder

    public void Dispose()
    {
        DoDispose(true);
        GC.SuppressFinalize(this);
    } //Dispose

    public int InitializeDefault()
    {
        return InitializeWithSpec(EmptySpecInitData);
    } //InitializeDefault

    /// <summary>
    /// Returns the native status, 0 meaning success. A repeat call first frees the old handle, so a
    /// failed reinitialization leaves the object uninitialized.
    /// </summary>
    public int InitializeWithSpec(byte[] specInitData)
    {
        if (specInitData == null) { throw new ArgumentNullException("specInitData"); }

        lock (InstanceLock)
        {
            ReleaseDecoder();

            SpecInitData = specInitData;

            int status = -1;
            IntPtr instance = IntPtr.Zero;

            // Pinned so the address handed to SetExtradataBuffer stays fixed while the native
            // calls run.
            GCHandle gcOption = GCHandle.Alloc(SpecInitData, GCHandleType.Pinned);
            try
            {
                status = IppDecoderNative.CreateEx(ref instance, codecID);
                // The extradata call runs only on a created decoder; its return code then decides success.
                if (status == 0)
                {
                    status = IppDecoderNative.SetExtradataBuffer(ref instance, gcOption.AddrOfPinnedObject(), (uint)SpecInitData.Length);
                } //if

                int dec = 0;
                try
                {
                    // With an empty size nothing is set here; TryDecodeFrame and TryCopyFrame can
                    // still set one later, and dec never affects status.
                    if (requiredFrameSize != Int32Size.Empty)
                    {
                        dec = IppDecoderNative.SetOutFrameFormat(ref instance, ScaleQualityMapper.ToSwsFlags(scaleQuality), PixelFormatMapper.ToFFmpeg(requiredFormat), requiredFrameSize.Width, requiredFrameSize.Height);
                    } //if
                }
                catch (Exception ex)
                {
                    // A failure here is only logged; initialization still counts as successful
                    // when status is 0.
                    ErrorLog.LogException(ex, string.Format("{0}", dec));
                }
            }
            finally
            {
                gcOption.Free();
            } //finally

            // The field is set only on success; a decoder created before a failure is freed here,
            // so the instance stays released with IntPtr.Zero.
            if (status == 0)
            {
                IsInitialized = true;
                this.instance = instance;
            } //if
            else if (instance != IntPtr.Zero)
            {
                IppDecoderNative.FreeDecoder(ref instance);
            } //else if

            return status;
        }
    } //InitializeWithSpec

    /// <summary>
    /// Repeated calls are no-ops: once IsInitialized is false nothing is freed again.
    /// </summary>
    public void ReleaseDecoder()
    {
        lock (InstanceLock)
        {
            if (IsInitialized)
            {
                // FreeDecoder takes the handle by ref, so a local copy is passed and the field is
                // cleared explicitly afterwards.
                IntPtr instance = this.instance;
                IppDecoderNative.FreeDecoder(ref instance);

                IsInitialized = false;
                this.instance = IntPtr.Zero;
            } //if
        }
    } //ReleaseDecoder

    /// <summary>
    /// On entry requiredTypes lists the outputs wanted; on success it is replaced with those
    /// produced. A nonzero Decode status returns false and leaves requiredTypes, result and
    /// converted untouched.
    /// </summary>
    public bool TryDecodeFrame(IReferencedBytes data, ref VideoRequiredTypes requiredTypes, ref DecodedFrame2 result, ref ConvertedFrame converted, Int32Size requiredSize)
    {
        int resDecode;

        IntPtr thisInstance = instance;
        VideoRequiredTypes availableTypes = 0;

        int offsetForHw = GetOffsetForHw(data);

        // Length after skipping the prefix: a 100-byte packet with offset 6 sends 94 bytes
        // starting at Buffer[Offset + 6].
        uint dataLen = (uint)(data.Length - offsetForHw);
        GCHandle dataPin = GCHandle.Alloc(data.Buffer, GCHandleType.Pinned);
        try
        {
            IntPtr ptrData = IntPtr.Add(dataPin.AddrOfPinnedObject(), offsetForHw + data.Offset);
            resDecode = IppDecoderNative.SetInputBuffer(ref thisInstance, ptrData, dataLen);
            // This overwrites SetInputBuffer's return value, so only the Decode status decides
            // success.
            resDecode = IppDecoderNative.Decode(ref thisInstance);
        }
        finally
        {
            dataPin.Free();
        } //finally

        if (resDecode == 0)
        {
            // Установка размера изображения
            if (!requiredSize.IsEmpty && new Int32Size(IppDecoderNative.GetWidth(ref thisInstance), IppDecoderNative.GetHeight(ref thisInstance)) != requiredSize)
            {
                int dec = 0;
                try
                {
                    // If changing the output format throws, the error is only logged and decoding
                    // still succeeds with whatever size the decoder now reports.
                    dec = IppDecoderNative.SetOutFrameFormat(ref thisInstance, ScaleQualityMapper.ToSwsFlags(scaleQuality), PixelFormatMapper.ToFFmpeg(requiredFormat), requiredSize.Width, requiredSize.Height);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex, string.Format("FFmpeg-Decode: {0}", dec));
                }
            } //if

            // CodedSize comes from the original dimensions and DisplaySize from the output width
            // and height, which can differ once an output size has been set.
            result.CodedSize = new Int32Size(IppDecoderNative.GetOriginalWidth(ref thisInstance), IppDecoderNative.GetOriginalHeight(ref thisInstance));
            int srcWidth = IppDecoderNative.GetWidth(ref thisInstance);
            int srcHeight = IppDecoderNative.GetHeight(ref thisInstance);
            result.DisplaySize = new Int32Size(srcWidth, srcHeight);
            result.PixelFormat = PixelFormatMapper.ToPublic(IppDecoderNative.GetOutPixelFormat(ref thisInstance));
            uint srcImageDataLen = (uint)IppDecoderNative.GetOutBufferSize(ref thisInstance);
            // ImageData is sized to the output buffer even when raw data is not requested; an
            // array of matching length is reused.
            if (result.ImageData == null || result.ImageData.Length != (long)srcImageDataLen)
            {
                result.ImageData = new byte[(int)srcImageDataLen];
            } //if
            // Only here is ImageData filled; without this flag it keeps its previous contents.
            if (requiredTypes.HasFlag(VideoRequiredTypes.RawImageData))
            {
                // Заполняем данные необработанного
                GCHandle readyImagePin = GCHandle.Alloc(result.ImageData, GCHandleType.Pinned);
                try
                {
                    IppDecoderNative.FillOutBuffer(ref thisInstance, readyImagePin.AddrOfPinnedObject(), (uint)result.ImageData.Length);
                    availableTypes |= VideoRequiredTypes.RawImageData;
                }
                finally
                {
                    readyImagePin.Free();
                }
            } //if
            if (requiredTypes.HasFlag(VideoRequiredTypes.Image))
            {
                // The direct path needs YUV420P, no resize request and ImageData filled above;
                // otherwise DecodeFrame converts the back buffer to Bgr24.
                if ((result.PixelFormat == McPixelFormats.YUV420P) &&
                    requiredSize.IsEmpty &&
                    availableTypes.HasFlag(VideoRequiredTypes.RawImageData))
                {
                    // Использование плоскостей Y, U, V для записи напрямую в видеобуфер контрола
                    FrameConversion.ConvertFrame(result, ref converted);
                } //if
                else
                {
                    // Используем декодированное изображение
                    DecodeFrame(result, ref converted, thisInstance);
                } //else
                // Set after either path; a NotSupportedException from DecodeFrame leaves this
                // method before requiredTypes is written.
                availableTypes |= VideoRequiredTypes.Image;
            } //if
        } //if

        if (resDecode == 0)
        {
            // For example, asking for RawImageData and Image returns both; asking only for Image
            // returns Image alone.
            requiredTypes = availableTypes;
            return true;
        } //if

        return false;
    } //TryDecodeFrame

    /// <summary>
    /// Reads the decoder's back-buffer planes and strides, sizes a Bgr24 buffer for the width and
    /// height passed through BitMath.AlignUp with 8, and converts into it; throws
    /// NotSupportedException when the back buffer cannot be read.
    /// </summary>
    private static void DecodeFrame(DecodedFrame2 decoded, ref ConvertedFrame converted, IntPtr instance)
    {
        IntPtr[] planes = new IntPtr[MaxPlanes];
        int[] steps = new int[MaxPlanes];
        FFmpegPixelFormat _srcPixelFormat = FFmpegPixelFormat.PIX_FMT_NONE;
        int srcWidth = 0;
        int srcHeight = 0;

        if (IppDecoderNative.GetDecoderBackBufferUnsafe(ref instance, planes, steps, ref _srcPixelFormat, ref srcWidth, ref srcHeight) != 0)
        {
            throw new NotSupportedException();
        } //if

        int imageWidth = BitMath.AlignUp(srcWidth, 8);
        int imageHeight = BitMath.AlignUp(srcHeight, 8);
        McPixelFormats outputFormat = McPixelFormats.Bgr24;
        int dataLength = IppDecoderNative.CalculateBufferSize(PixelFormatMapper.ToFFmpeg(outputFormat), imageWidth, imageHeight);
        if (converted.Data == null || converted.Data.Length != dataLength)
        {
            converted.Data = new byte[dataLength];
        } //if

        converted.AlignedWidth = imageWidth;
        converted.AlignedHeight = imageHeight;
        converted.PixelFormat = outputFormat;

        GCHandle imgPtr = GCHandle.Alloc(converted.Data, GCHandleType.Pinned);
        try
        {
            IntPtr ptrOutput = imgPtr.AddrOfPinnedObject();
            IntPtr[] outputPlanes = new IntPtr[MaxPlanes];
            int[] outputSteps = new int[MaxPlanes];
            // If the output layout cannot be computed no conversion runs and no error is raised;
            // converted keeps the new sizes and format but not fresh data.
            if (IppDecoderNative.CalculatePlaneOffsetsAndStrides(ptrOutput, PixelFormatMapper.ToFFmpeg(outputFormat), imageWidth, imageHeight, outputPlanes, outputSteps) == 0)
            {
                FFmpegInterop.ConvertTo(planes, steps, (int)_srcPixelFormat, srcWidth, srcHeight, outputPlanes, outputSteps, (int)PixelFormatMapper.ToFFmpeg(outputFormat), imageWidth, imageHeight);
            }
        }
        finally
        {
            imgPtr.Free();
        } //finally
    } //DecodeFrame

    /// <summary>
    /// For MPEG4 only, returns the index of the first byte equal to 0xB6 minus 4. Found at index 10
    /// gives 6; found at index 4 or earlier, or not found, gives 0.
    /// </summary>
    private int GetOffsetForHw(IReferencedBytes data)
    {
        int offseet = 0;

        if (codecID == FFmpegCodecId.CODEC_ID_MPEG4)
        {
            // Обработка заголовка
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == 0xB6)
                {
                    if (i > 4)
                    {
                        offseet = i - 4;
                    } //if

                    break;
                } //if
            } //for i
        } //if

        return offseet;
    } //GetOffsetForHw

    /// <summary>
    /// Runs once: disposed is set even if release throws, so a failed release is logged and not
    /// retried.
    /// </summary>
    private void DoDispose(bool disposing)
    {
        if (!disposed)
        {
            try
            {
                // Обработка неуправляемых ресурсов

                ReleaseDecoder();
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(
                        ex,
                        "Ошибка в очистке ресурсов декодера. Попробуйте выбрать другой (основной/алтернативный) декодер  для данного потока.");
            }

            disposed = true;
        } //if
    } //DoDispose

    /// <summary>
    /// Copies the decoder's current output into imageData and sets its stride. Throws unless
    /// requiredFormat matches the constructor's; returns false before initialization or when
    /// resizing throws.
    /// </summary>
    public bool TryCopyFrame(ref byte[] imageData, ref int stride, Int32Size requiredSize, McPixelFormats requiredFormat)
    {
        if (requiredFormat != this.requiredFormat)
        {
            throw new ArgumentException("requiredFormat");
        } //if

        IntPtr thisInstance = instance;
        if (thisInstance == IntPtr.Zero)
        {
            return false;
        } //if

        if (!requiredSize.IsEmpty && new Int32Size(IppDecoderNative.GetWidth(ref thisInstance), IppDecoderNative.GetHeight(ref thisInstance)) != requiredSize)
        {
            int dec = 0;
            try
            {
                dec = IppDecoderNative.SetOutFrameFormat(ref thisInstance, ScaleQualityMapper.ToSwsFlags(scaleQuality), PixelFormatMapper.ToFFmpeg(requiredFormat), requiredSize.Width, requiredSize.Height);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex, string.Format("{0}", dec));
                return false;
            }
        } //if

        uint dataLen = (uint)IppDecoderNative.GetOutBufferSize(ref thisInstance);
        if (imageData == null || imageData.Length != (long)dataLen)
        {
            imageData = new byte[(int)dataLen];
        } //if

        GCHandle imagePin = GCHandle.Alloc(imageData, GCHandleType.Pinned);
        try
        {
            IppDecoderNative.FillOutBuffer(ref thisInstance, imagePin.AddrOfPinnedObject(), (uint)imageData.Length);
        }
        finally
        {
            imagePin.Free();
        } //finally

        // Stride is worked out from requiredSize, or from the decoder's output width when requiredSize
        // is empty.
        stride = BitMath.GetStride(requiredSize.IsEmpty ? IppDecoderNative.GetWidth(ref thisInstance) : requiredSize.Width, PixelFormatInfo.GetBitsPerPixel(requiredFormat));
        return true;
    } //TryCopyFrame
} //IppVideoDecoder
