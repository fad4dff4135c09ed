/*
 * Callback receiving a parsed custom transport header and its payload bytes.
 */
using Basic.Data;
using Basic.Parsing.TransportLevel.Custom;
public delegate void CustomPayloadHandler(CustomHeaderBase header, ByteDataChunk payload);
