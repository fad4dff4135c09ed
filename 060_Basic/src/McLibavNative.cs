/*
 * Binds the native McLibav media API. AvpOpen on a file path or AvpOpenMemory on a buffer returns
 * a media handle through an out parameter, and the other calls take that handle for file info,
 * keyframe seeking and sequential video frame reads until AvpClose. Every call except
 * AvpInitialize returns an AviParser.Status.
 */
using System;
using System.Runtime.InteropServices;
using Basic.Parsing.ContentLevel;

internal static class McLibavNative
{
    private const string LIB_NAME = "McLibav";

    [DllImport(LIB_NAME, EntryPoint = "avpInitialize", CallingConvention = CallingConvention.Cdecl)]
    public static extern void AvpInitialize();

    /// <summary>
    /// The path is marshalled as ANSI, so characters outside the system code page may not survive.
    /// </summary>
    [DllImport(LIB_NAME, EntryPoint = "avpOpen", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern AviParser.Status AvpOpen(string filePath, out IntPtr media);

    [DllImport(LIB_NAME, EntryPoint = "avpOpenMemory", CallingConvention = CallingConvention.Cdecl)]
    public static extern AviParser.Status AvpOpenMemory(IntPtr data, int size, out IntPtr media);

    [DllImport(LIB_NAME, EntryPoint = "avpClose", CallingConvention = CallingConvention.Cdecl)]
    public static extern AviParser.Status AvpClose(IntPtr media);

    [DllImport(LIB_NAME, EntryPoint = "avpGetFileInfo", CallingConvention = CallingConvention.Cdecl)]
    public static extern AviParser.Status AvpGetFileInfo(IntPtr media, out MediaFileInfo info);

    [DllImport(LIB_NAME, EntryPoint = "avpSeekNearestKeyframe", CallingConvention = CallingConvention.Cdecl)]
    public static extern AviParser.Status AvpSeekNearestKeyframe(IntPtr media, double timeMs);

    /// <summary>
    /// The frame bytes come back as a native pointer and a length, so reading them requires
    /// Marshal.Copy or unsafe code. markerTimeMs carries the frame's time in milliseconds.
    /// </summary>
    [DllImport(LIB_NAME, EntryPoint = "avpReadNextVideoFrame", CallingConvention = CallingConvention.Cdecl)]
    public static extern AviParser.Status AvpReadNextVideoFrame(IntPtr media, out IntPtr data, out int size, out double markerTimeMs);
}
