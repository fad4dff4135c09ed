using System;
using System.Runtime.InteropServices;
using Gardalor.Analysis;

/// <summary>
/// Entry points of the native tracking engine. The engine works on 8x8 blocks of the frame:
/// it finds moving regions, follows them from frame to frame and gives each a blob id.
/// </summary>
internal static unsafe class NativeTrackerApi
{
    internal const string LibraryName = "Tracker64.dll";

    /// <summary>Creates the engine.</summary>
    [DllImport(LibraryName, EntryPoint = "f21")] public static extern ChannelErrors CreateEngine(ref IntPtr detector, ref ChannelOptions options);
    /// <summary>Destroys the engine and clears the handle.</summary>
    [DllImport(LibraryName, EntryPoint = "f22")] public static extern void DestroyEngine(ref IntPtr detector);
    [DllImport(LibraryName)] public static extern MDErrorCode Detect(ref IntPtr detector, ref DetectionInfo info);
    [DllImport(LibraryName)] public static extern int GetGroupCount(ref IntPtr detector);
    [DllImport(LibraryName)] public static extern MDErrorCode GetGroup(ref IntPtr detector, int index, out GroupDescription group);
    [DllImport(LibraryName)] public static extern MDErrorCode CheckResult(ref IntPtr detector, ref MDResultInfo result);
    [DllImport(LibraryName)] public static extern MDErrorCode GetZoneDetection(ref IntPtr detector, ref MDZoneDetectionInfo zoneDetection);
    [DllImport(LibraryName)] public static extern MDErrorCode GetObjectInfo(ref IntPtr detector, ref MDObjectInfo objectInfo);
    [DllImport(LibraryName)] public static extern MDErrorCode ReleaseZone(ref IntPtr detector, ref MDZoneInfo zone);
    [DllImport(LibraryName)] public static extern MDErrorCode FreeDetector(ref IntPtr detector);
    [DllImport(LibraryName)] public static extern MDErrorCode ProcessImage(ref IntPtr detector, byte* bytes, int* background);
}

internal static class native_Tracker
{
    /// <summary>
    /// The engine keeps no copies of past frames, only its block statistics.
    /// </summary>
    [DllImport(NativeTrackerApi.LibraryName)] public static extern void StartNonCachingMode();
}

public enum ChannelErrors
{
    CE_SUCCESS = 0,
    CE_INVALID_OPTIONS = 1,
    CE_NO_MEMORY = 2
}

/// <summary>
/// Engine options; zero fields take the engine's defaults (noise level 10 grey levels).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct ChannelOptions
{
    public float NoiseLevel;
}

/// <summary>
/// A blob the engine follows: the motion object it stands on (1-based index in the block map)
/// and its id, kept while the blob is seen.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct GroupDescription
{
    public int motionObjectIndex;
    public long uniqueBlobID;
}
