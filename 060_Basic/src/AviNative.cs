/*
 * Declares the cdecl entry points of the native McLibav library for reading video: initialize,
 * open a file by name or a memory buffer, query frame count and duration, seek to a keyframe, read
 * frames one at a time, and close. The open calls output an opaque IntPtr handle, and every other
 * call except AvpInitialize takes that handle as its first argument.
 */
using Basic.Parsing.ContentLevel;
using System;
using System.Runtime.InteropServices;

internal static class AviNative
{
	private const string LibraryName = "McLibav";

	[DllImport("McLibav", CallingConvention = CallingConvention.Cdecl, EntryPoint = "avpInitialize")]
	public static extern void AvpInitialize();

	/// <summary>
	/// CharSet.Ansi marshals fileName in the system ANSI code page.
	/// </summary>
	[DllImport("McLibav", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "avpOpen")]
	public static extern AviParser.Status AvpOpen(string fileName, out IntPtr handle);

	[DllImport("McLibav", CallingConvention = CallingConvention.Cdecl, EntryPoint = "avpOpenMemory")]
	public static extern AviParser.Status AvpOpenMemory(IntPtr data, int length, out IntPtr handle);

	[DllImport("McLibav", CallingConvention = CallingConvention.Cdecl, EntryPoint = "avpClose")]
	public static extern AviParser.Status AvpClose(IntPtr handle);

	[DllImport("McLibav", CallingConvention = CallingConvention.Cdecl, EntryPoint = "avpGetFileInfo")]
	public static extern AviParser.Status AvpGetFileInfo(IntPtr handle, out FileInfo fileInfo);

	[DllImport("McLibav", CallingConvention = CallingConvention.Cdecl, EntryPoint = "avpSeekNearestKeyframe")]
	public static extern AviParser.Status AvpSeekNearestKeyframe(IntPtr handle, double position);

	[DllImport("McLibav", CallingConvention = CallingConvention.Cdecl, EntryPoint = "avpReadNextVideoFrame")]
	public static extern AviParser.Status AvpReadNextVideoFrame(IntPtr handle, out IntPtr frameData, out int frameSize, out double timestamp);
}
