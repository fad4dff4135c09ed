using System;
using System.Collections.Generic;
using Gardalor.Analysis;

/// <summary>
/// Finds the faces of a frame and makes the index (the engine's description of a face) of each.
/// </summary>
public interface IFaceRecognizer : IDisposable
{
    VAPixelFormat GetPixelFormat();

    List<FoundFace> Search(DateTime timestamp, byte[] data, int width, int height, int stride);
}
