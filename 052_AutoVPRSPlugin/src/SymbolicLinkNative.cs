/*
 * Wraps Win32 calls to create file symbolic links, delete them and read back where they point. A
 * path is treated as a link when it has the ReparsePoint attribute.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

internal abstract class SymbolicLinkNative
{
    private enum SymbolicLink
    {
        File = 0,
        Directory = 1
    }

    private const uint VolumeNameDos = 0;

    /// <summary>
    /// The native function returns a one-byte BOOLEAN, which is why the return value is marshalled
    /// as I1.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "CreateSymbolicLink")]
    [return: MarshalAs(UnmanagedType.I1)]
    private static extern bool CreateSymbolicLink(string symlinkFileName, string targetFileName, SymbolicLink flags);

    [DllImport("Kernel32.dll", EntryPoint = "GetFinalPathNameByHandle", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern int GetFinalPathNameByHandle(
        SafeFileHandle fileHandle,
        [MarshalAs(UnmanagedType.LPTStr)] StringBuilder filePath,
        uint filePathLength,
        uint flags);

    public static bool CreateFileSymbolicLink(string linkPath, string targetPath)
        => CreateSymbolicLink(linkPath, targetPath, SymbolicLink.File);

    public static void DeleteIfSymbolicLink(string path)
    {
        // File.Exists is false for directories and for missing paths, so both are left untouched.
        // Only files that are reparse points get deleted.
        if (!File.Exists(path))
            return;

        FileAttributes attributes = File.GetAttributes(path);
        if (!attributes.HasFlag(FileAttributes.ReparsePoint))
            return;

        File.Delete(path);
    }

    public static string GetSymbolicLinkTarget(string path)
    {
        FileAttributes attributes = File.GetAttributes(path);
        if (!attributes.HasFlag(FileAttributes.ReparsePoint))
            return string.Empty;

        // Opening the link follows it, so the final path reported for the handle is the target's
        // path. A link whose target is missing throws here.
        using (var stream = File.OpenRead(path))
        {
            var builder = new StringBuilder(512);
            if (GetFinalPathNameByHandle(stream.SafeFileHandle, builder, (uint)builder.Capacity, VolumeNameDos) < 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            // Removes the \\?\ prefix the API adds, so \\?\C:\sdk\a.dll becomes C:\sdk\a.dll.
            if (builder[0] == '\\' && builder[1] == '\\' && builder[2] == '?' && builder[3] == '\\')
                return builder.ToString().Substring(4);

            return builder.ToString();
        }
    }
}
