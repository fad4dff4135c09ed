using System;
using System.Windows;

/// <summary>
/// A face found on a frame: where it is (fractions of the frame's width and height) and its index.
/// </summary>
public class FoundFace
{
    public FoundFace(DateTime timestamp, Rect location, byte[] index)
    {
        Timestamp = timestamp;
        Location = location;
        Index = index;
    }

    public DateTime Timestamp { get; }

    public Rect Location { get; }

    public byte[] Index { get; }
}
