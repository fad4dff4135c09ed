/*
 * Pins each field to a fixed byte offset, leaving bytes 2 and 3 unused.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct InputRecord
{      

    [FieldOffset(0)]
    public ushort         Kind;
    /// <summary>
    /// Spans reserved and HighWord; on little-endian hosts, HighWord is its upper 16 bits.
    /// </summary>
    [FieldOffset(4)]
    public uint           Combined;

    [FieldOffset(4)]
    public ushort         reserved;
    [FieldOffset(6)]
    public ushort         HighWord;
    [FieldOffset(8)]
    public uint           Extra;

    [FieldOffset(12)]
    public int            X;
    [FieldOffset(16)]
    public int            Y;
    [FieldOffset(20)]
    public uint           Flags;
}
