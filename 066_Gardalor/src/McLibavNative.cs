/*
 * P/Invoke bindings to the native McLibav library, all using the cdecl calling convention. A
 * decoder is an opaque handle that CreateEX writes through its ref argument for a given FFmpeg
 * codec id. Almost every other entry point also takes the handle by ref, so the native side
 * receives the address of the caller's variable rather than a copy. Data crosses the boundary as
 * an unmanaged pointer plus an unsigned size. Results come back as raw ints, or as a pixel format,
 * and callers must check them. The one exception to the ref pattern is GetPicInfo.
 */
using System;
using System.Runtime.InteropServices;

using Gardalor.PlatformInvoke.FFmpeg;

internal static class McLibavNative
{
    /// <summary>
    /// The name has no extension, so the runtime adds the platform's library suffix when it loads
    /// the file.
    /// </summary>
    private const string DllName = "McLibav";

    /// <summary>
    /// The handle variable passed here is filled in by the native call, so it can start as
    /// IntPtr.Zero.
    /// </summary>
    [DllImport(DllName, EntryPoint = "CreateEX", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CreateEX(ref IntPtr decoder, FFmpegCodecId codecId);

    /// <summary>
    /// This call takes swscale flags, a target pixel format, and a target width and height.
    /// </summary>
    [DllImport(DllName, EntryPoint = "SetOutFrameFormat", CallingConvention = CallingConvention.Cdecl)]
    public static extern int SetOutFrameFormat(ref IntPtr decoder, SwsFlags swsFlags, FFmpegPixelFormat pixelFormat, int width, int height);

    [DllImport(DllName, EntryPoint = "Init", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Init(ref IntPtr decoder);

    [DllImport(DllName, EntryPoint = "GetWidth", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetWidth(ref IntPtr decoder);

    [DllImport(DllName, EntryPoint = "GetHeight", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetHeight(ref IntPtr decoder);

    [DllImport(DllName, EntryPoint = "GetOutPixelFormat", CallingConvention = CallingConvention.Cdecl)]
    public static extern FFmpegPixelFormat GetOutPixelFormat(ref IntPtr decoder);

    /// <summary>
    /// The buffer is a raw pointer, so a managed array must be pinned or copied to unmanaged memory
    /// for as long as the native side reads it.
    /// </summary>
    [DllImport(DllName, EntryPoint = "SetInputBuffer", CallingConvention = CallingConvention.Cdecl)]
    public static extern int SetInputBuffer(ref IntPtr decoder, IntPtr buffer, uint size);

    [DllImport(DllName, EntryPoint = "SetExtradataBuffer", CallingConvention = CallingConvention.Cdecl)]
    public static extern int SetExtradataBuffer(ref IntPtr decoder, IntPtr buffer, uint size);

    [DllImport(DllName, EntryPoint = "Decode", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Decode(ref IntPtr decoder);

    /// <summary>
    /// The size reported here can be used to allocate the buffer that is passed to FillOutBuffer
    /// with its size.
    /// </summary>
    [DllImport(DllName, EntryPoint = "GetOutBufferSize", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetOutBufferSize(ref IntPtr decoder);

    [DllImport(DllName, EntryPoint = "FillOutBuffer", CallingConvention = CallingConvention.Cdecl)]
    public static extern int FillOutBuffer(ref IntPtr decoder, IntPtr buffer, uint size);

    [DllImport(DllName, EntryPoint = "FreeDecoder", CallingConvention = CallingConvention.Cdecl)]
    public static extern int FreeDecoder(ref IntPtr decoder);

    /// <summary>
    /// GetPicInfo takes the handle by value, not by ref. Its bool result is marshalled by default
    /// as a 4-byte Win32 BOOL.
    /// </summary>
    [DllImport(DllName, EntryPoint = "GetPicInfo", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool GetPicInfo(IntPtr decoder);

    [DllImport(DllName, EntryPoint = "GetOriginalWidth", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetOriginalWidth(ref IntPtr decoder);

    [DllImport(DllName, EntryPoint = "GetOriginalHeight", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetOriginalHeight(ref IntPtr decoder);
}
