/*
 * Platform-invoke bindings to a native browsing library. CreateBrowser takes a managed callback
 * and returns a handle, and StartBrowser, StopBrowser and DestroyBrowser then operate on that
 * handle.
 */
using System;
using System.Runtime.InteropServices;

internal static class BonjourNative
{
    private const string s_libraryName = "BonjourLib";

    [DllImport(s_libraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CreateBrowser(BrowseCallback handler);

    [DllImport(s_libraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool StartBrowser(IntPtr st);

    [DllImport(s_libraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool StopBrowser(IntPtr st);

    [DllImport(s_libraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int DestroyBrowser(IntPtr st);

    /// <summary>
    /// The native side calls this with three ANSI-marshalled strings under StdCall. The delegate
    /// passed to CreateBrowser must stay referenced in managed code while native code can call it,
    /// or the garbage collector may reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate void BrowseCallback(string ipAddr, string fullServiceName, string txtRecord);
}
