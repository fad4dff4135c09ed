/*
 * Declares the cdecl entry points of the native BonjourLib browser: create it with a callback,
 * then start, stop and destroy it through the returned IntPtr.
 */
using System;
using System.Runtime.InteropServices;
internal static class BonjourNative
{
	private const string LibraryName = "BonjourLib";

	[DllImport("BonjourLib", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CreateBrowser")]
	public static extern IntPtr CreateBrowser(BonjourNative.BrowserCallback callback);

	[DllImport("BonjourLib", CallingConvention = CallingConvention.Cdecl, EntryPoint = "StartBrowser")]
	public static extern bool StartBrowser(IntPtr browser);

	[DllImport("BonjourLib", CallingConvention = CallingConvention.Cdecl, EntryPoint = "StopBrowser")]
	public static extern bool StopBrowser(IntPtr browser);

	[DllImport("BonjourLib", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DestroyBrowser")]
	public static extern int DestroyBrowser(IntPtr browser);

	/// <summary>
	/// Stdcall callback taking ANSI strings. The delegate passed to CreateBrowser must stay
	/// referenced while the browser exists, or the GC may collect it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public delegate void BrowserCallback(string ipAddr, string fullServiceName, string txtRecord);
}
