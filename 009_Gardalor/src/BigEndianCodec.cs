/// <summary>Reads big-endian (network order) integers from byte buffers.</summary>
internal static class BigEndianCodec
{
    /// <summary>
    /// The 3 bytes at <paramref name="offset"/> as a big-endian number; <paramref name="hostIsLittleEndian"/>
    /// (BitConverter.IsLittleEndian) tells the host's order, and the value is the same on either.
    /// </summary>
    public static uint ReadUInt24(byte[] buffer, int offset, bool hostIsLittleEndian)
    {
        return (uint)(buffer[offset] << 16 | buffer[offset + 1] << 8 | buffer[offset + 2]);
    }
}
