/*
 * Callback signature that receives a parsed custom header together with its payload chunk.
 */
using Basic.Data;
using Basic.Parsing.TransportLevel.Custom;

public delegate void HeaderPayloadHandler(CustomHeaderBase header, ByteDataChunk payload);
