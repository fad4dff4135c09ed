/*
 * Holds one frame's bytes, timestamp, width and height, all read-only after construction; the byte
 * array is kept as passed, so the caller's later changes to it show through Data.
 */
using System;

public class FrameImage
{
  private readonly byte[] _data;
  private readonly DateTime _timestamp;
  private readonly int _width;
  private readonly int _height;

  public FrameImage(
    byte[] data,
    DateTime timestamp,
    int width,
    int height
  ) {
    _data = data;
    _timestamp = timestamp;
    _width = width;
    _height = height;
  }

  public byte[] Data => _data;

  public DateTime Timestamp => _timestamp;

  public int Width => _width;

  public int Height => _height;
}
