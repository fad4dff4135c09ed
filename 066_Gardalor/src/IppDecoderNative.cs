/// <summary>
/// Declares Cdecl P/Invoke bindings to a native video decoder library. CreateEx writes a new handle
/// into a ref nint, and nearly every later call takes that handle by ref as well, so the native
/// side can read or overwrite it; callers keep passing the same variable. GetPicInfo and the
/// handle-free helpers are the exceptions. Data moves as raw pointers plus sizes, and plane and
/// stride arrays are supplied by the caller with no length passed, so they must be large enough for
/// the pixel format in use.
/// </summary>
static class IppDecoderNative
{
    /// <summary>
    /// The name is resolved by the runtime using the platform's library naming rules when the first
    /// call is made.
    /// </summary>
    const string LibraryName = "McLibav";

    /// <summary>
    /// Returns an int status. The handle arrives only through the ref parameter, so the variable
    /// passed here is the one later calls operate on.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "CreateEX", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int CreateEx(ref nint decoder, Gardalor.PlatformInvoke.FFmpeg.FFmpegCodecId codecId);

    /// <summary>
    /// Sets the output pixel format, the scaling flags and the target width and height on an
    /// existing handle.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "SetOutFrameFormat", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int SetOutFrameFormat(ref nint decoder, Gardalor.PlatformInvoke.FFmpeg.SwsFlags flags, Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat pixelFormat, int width, int height);

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "Init", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int Init(ref nint decoder);

    /// <summary>
    /// GetWidth/GetHeight and GetOriginalWidth/GetOriginalHeight are separate native entries; the
    /// code does not show whether they ever differ.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "GetWidth", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int GetWidth(ref nint decoder);

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "GetHeight", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int GetHeight(ref nint decoder);

    /// <summary>
    /// Fills the planes and strides arrays and writes pixelFormat, width and height back through
    /// ref, so callers read these values after the call rather than before it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "GetDecoderBackBufferUnsafe", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int GetDecoderBackBufferUnsafe(ref nint decoder, nint[] planes, int[] strides, ref Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat pixelFormat, ref int width, ref int height);

    /// <summary>
    /// Needs no decoder handle; it computes a size from the format and dimensions alone.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "CalculateBufferSize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int CalculateBufferSize(Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat pixelFormat, int width, int height);

    /// <summary>
    /// Splits a caller buffer into plane pointers and strides. No buffer length is passed, so the
    /// buffer size has to be agreed beforehand, for example through CalculateBufferSize with the
    /// same format, width and height.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "CalculatePlaneOffsetsAndStrides", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int CalculatePlaneOffsetsAndStrides(nint buffer, Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat pixelFormat, int width, int height, nint[] planes, int[] strides);

    /// <summary>
    /// Returns the format value directly instead of an int status.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "GetOutPixelFormat", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat GetOutPixelFormat(ref nint decoder);

    /// <summary>
    /// size is a uint, so an int length cast to it must not be negative: -1 would become
    /// 4294967295.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "SetInputBuffer", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int SetInputBuffer(ref nint decoder, nint buffer, uint size);

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "SetExtradataBuffer", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int SetExtradataBuffer(ref nint decoder, nint buffer, uint size);

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "Decode", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int Decode(ref nint decoder);

    /// <summary>
    /// Returns an int, while FillOutBuffer takes a uint size, so the value is cast between the two
    /// calls.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "GetOutBufferSize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int GetOutBufferSize(ref nint decoder);

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "FillOutBuffer", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int FillOutBuffer(ref nint decoder, nint buffer, uint size);

    /// <summary>
    /// Takes the handle by ref, so the native side may overwrite the caller's variable on release.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "FreeDecoder", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int FreeDecoder(ref nint decoder);

    /// <summary>
    /// The only call here that takes the handle by value. Its bool return uses default marshaling,
    /// which is a 4-byte Win32 BOOL.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "GetPicInfo", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern bool GetPicInfo(nint decoder);

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "GetOriginalWidth", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int GetOriginalWidth(ref nint decoder);

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "GetOriginalHeight", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int GetOriginalHeight(ref nint decoder);
}
