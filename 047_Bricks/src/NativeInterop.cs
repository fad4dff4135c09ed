/*
 * Holds a library file name as a compile-time constant string.
 */
using System;

internal static class NativeInterop
{
#region Constants
    public const String NativeLibraryName = "Bricks.Invokators64.dll";
#endregion
}
