/*
 * Callback that receives a payload chunk, its marker flag and the elapsed milliseconds.
 */
using Basic.Data;

public delegate void FramePayloadHandler(ByteDataChunk payload, bool isMarkerSet, double elapsedTimeMs);
