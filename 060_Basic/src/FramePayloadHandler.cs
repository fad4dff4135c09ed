/*
 * Callback for a frame payload, its marker flag and elapsed milliseconds.
 */
using Basic.Data;
using System.Runtime.CompilerServices;
public delegate void FramePayloadHandler(ByteDataChunk payload, bool isMarkerSet, double elapsedTimeMs);
