/*
 * Declares the interop surface of the native detector library. DetectionResult mirrors the native
 * result record as five sequential doubles, and NativeDetector binds its stdcall entry points. The
 * detector handle is passed by reference: InitBigDetector fills it in, and ProcessBigDetector,
 * GetResultBigDetector and ClearBigDetector use it afterwards.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Analysis;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct DetectionResult
{
  public double Score;
  public double X;
  public double Y;
  public double Width;
  public double Height;
  /// <summary>
  /// Returns X, Y, Width and Height unchanged as a WPF rectangle.
  /// </summary>
  public System.Windows.Rect GetBounds() { return new System.Windows.Rect(X, Y, Width, Height); }
} // DetectionResult

public class NativeDetector
{
  public const String NativeLibraryName = "sfd64.dll";

  [DllImport(NativeLibraryName, CallingConvention = CallingConvention.StdCall)]
  public static extern Int32 InitBigDetector(ref IntPtr ExplosionDetector, Int32 width, Int32 height, ref NativeBuffer settings);

  [DllImport(NativeLibraryName, CallingConvention = CallingConvention.StdCall)]
  public static extern void ProcessBigDetector(ref IntPtr ExplosionDetector, ref ImageBuffer normalFrame);

  [DllImport(NativeLibraryName, CallingConvention = CallingConvention.StdCall)]
  public static extern void GetResultBigDetector(ref IntPtr ExplosionDetector, ref DetectionResult result);

  [DllImport(NativeLibraryName, CallingConvention = CallingConvention.StdCall)]
  public static extern void ClearBigDetector(ref IntPtr ExplosionDetector);

  [DllImport(NativeLibraryName, CallingConvention = CallingConvention.StdCall)]
  public unsafe static extern void TransformBGR2Lab(ref ImageBuffer normalFrame, byte* src);
} // NativeDetector
