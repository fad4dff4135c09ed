/*
 * Wraps a single tracker handle in a sequentially laid out struct.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct TrackingWrapper
{
    public TrackerHandle Tracker;
}
