using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;

/// <summary>An RTP packet (RFC 3550): its header fields and a counted reference to its payload.</summary>
internal class RtpPacket : IReferencedData
{
    public const int HeaderSize = 12;

    public RtpPacket(byte payloadType, bool marker, ushort sequenceNumber, uint timestamp, uint ssrc, IReferencedBytes payload)
    {
        if (payload == null)
            throw new ArgumentNullException("payload");
        PayloadType = payloadType;
        Marker = marker;
        SequenceNumber = sequenceNumber;
        Timestamp = timestamp;
        Ssrc = ssrc;
        Payload = payload.CreateReferencedBytesCopy();
    }

    public byte PayloadType { get; private set; }
    public bool Marker { get; private set; }
    public ushort SequenceNumber { get; private set; }
    public uint Timestamp { get; private set; }
    public uint Ssrc { get; private set; }
    public IReferencedBytes Payload { get; private set; }

    public int Size
    {
        get { return HeaderSize + Payload.Length; }
    }

    /// <summary>Writes the packet (header, then payload) at the offset.</summary>
    public void WriteTo(byte[] buffer, int offset)
    {
        buffer[offset] = 0x80;
        buffer[offset + 1] = (byte)((Marker ? 0x80 : 0) | (PayloadType & 0x7F));
        buffer[offset + 2] = (byte)(SequenceNumber >> 8);
        buffer[offset + 3] = (byte)SequenceNumber;
        WriteUInt32(buffer, offset + 4, Timestamp);
        WriteUInt32(buffer, offset + 8, Ssrc);
        Buffer.BlockCopy(Payload.Buffer, Payload.Offset, buffer, offset + HeaderSize, Payload.Length);
    }

    public IReferencedData CreateReferencedCopy()
    {
        return new RtpPacket(PayloadType, Marker, SequenceNumber, Timestamp, Ssrc, Payload);
    }

    public void Dispose()
    {
        Payload.Dispose();
    }

    private static void WriteUInt32(byte[] buffer, int offset, uint value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }
}

/// <summary>RTP timestamps of a clock rate that follow real time from a random start.</summary>
internal class RtpTimestampGenerator
{
    private readonly int _clockRate;
    private readonly uint _start;
    private readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();

    public RtpTimestampGenerator(int clockRate)
    {
        _clockRate = clockRate;
        _start = (uint)new Random(Guid.NewGuid().GetHashCode()).Next();
    }

    public uint NextTimestamp()
    {
        return unchecked(_start + (uint)(_clock.Elapsed.TotalSeconds * _clockRate));
    }
}

internal static class NalUnitExtensions
{
    /// <summary>
    /// The NAL units of an H.264 Annex B stream; with removeStartCodes each unit begins with its header byte,
    /// else with its start code. A buffer without start codes is one unit.
    /// </summary>
    public static ReferencedList<IReferencedBytes> SplitNalUnits(IReferencedBytes data, bool removeStartCodes)
    {
        var result = new ReferencedList<IReferencedBytes>();
        var starts = new List<int>();
        var prefixes = new List<int>();
        byte[] buffer = data.Buffer;
        int end = data.Offset + data.Length;
        for (int i = data.Offset; i + 2 < end; i++)
        {
            if (buffer[i] == 0 && buffer[i + 1] == 0 && buffer[i + 2] == 1)
            {
                bool four = i > data.Offset && buffer[i - 1] == 0;
                starts.Add(i + 3);
                prefixes.Add(four ? 4 : 3);
                i += 2;
            }
        }
        if (starts.Count == 0)
        {
            result.Add(data);
            return result;
        }
        for (int k = 0; k < starts.Count; k++)
        {
            int unitEnd = k + 1 < starts.Count ? starts[k + 1] - prefixes[k + 1] : end;
            int unitStart = removeStartCodes ? starts[k] : starts[k] - prefixes[k];
            if (unitEnd <= starts[k])
                continue;
            using (var unit = data.CreateSubReferencedBytes(unitStart - data.Offset, unitEnd - unitStart))
                result.Add(unit);
        }
        return result;
    }
}

internal static class ObjectEquality
{
    public static bool AreEqual(IReferencedBytes first, IReferencedBytes second)
    {
        if (first == null || second == null)
            return first == null && second == null;
        if (first.Length != second.Length)
            return false;
        for (int i = 0; i < first.Length; i++)
        {
            if (first.Buffer[first.Offset + i] != second.Buffer[second.Offset + i])
                return false;
        }
        return true;
    }
}

/// <summary>
/// Packs JPEG pictures into RTP (RFC 2435): the scan data after the frame header, with the quantization tables
/// in the first packet (Q 255 and above), type 0 (4:2:2) or 1 (4:2:0), restart markers when the picture has
/// them. Pictures coded with other than the standard Huffman tables can't go this way
/// (RtspHuffmanCoeffsException).
/// </summary>
internal static class MjpegPacketizer
{
    public const byte PayloadType = 26;

    private static readonly byte[][] StandardBits =
    {
        new byte[] { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 },
        new byte[] { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 },
        new byte[] { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d },
        new byte[] { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 }
    };

    /// <param name="quality">The Q of the packets; 128 and above carry the quantization tables.</param>
    /// <param name="maxDimensionBlocks">The largest width and height, in blocks of 8 pixels, that the header can carry.</param>
    public static List<RtpPacket> Packetize(IBytesMemoryManager memoryManager, IReferencedBytes jpeg, ref ushort sequenceNumber, uint timestamp,
        byte quality, byte maxDimensionBlocks, int maxPayloadSize)
    {
        byte[] b = jpeg.Buffer;
        int end = jpeg.Offset + jpeg.Length;
        int i = jpeg.Offset + 2;
        int width = 0, height = 0, type = 0, restartInterval = 0, scanStart = -1;
        var tables = new List<byte[]>();
        while (i + 4 <= end && scanStart < 0)
        {
            if (b[i] != 0xFF)
            {
                i++;
                continue;
            }
            byte marker = b[i + 1];
            int length = (b[i + 2] << 8) | b[i + 3];
            int body = i + 4;
            switch (marker)
            {
                case 0xDB:
                    for (int t = body; t < i + 2 + length; )
                    {
                        int size = (b[t] >> 4) == 0 ? 64 : 128;
                        var table = new byte[size];
                        Buffer.BlockCopy(b, t + 1, table, 0, size);
                        tables.Add(table);
                        t += 1 + size;
                    }
                    break;
                case 0xC0:
                case 0xC1:
                    height = (b[body + 1] << 8) | b[body + 2];
                    width = (b[body + 3] << 8) | b[body + 4];
                    type = b[body + 7] == 0x22 ? 1 : 0;
                    break;
                case 0xC4:
                    for (int t = body; t < i + 2 + length; )
                    {
                        int tableClass = b[t] >> 4, id = b[t] & 0x0F, count = 0;
                        byte[] standard = StandardBits[tableClass * 2 + (id == 0 ? 0 : 1)];
                        for (int k = 0; k < 16; k++)
                        {
                            if (b[t + 1 + k] != standard[k])
                                throw new RtspHuffmanCoeffsException();
                            count += b[t + 1 + k];
                        }
                        t += 17 + count;
                    }
                    break;
                case 0xDD:
                    restartInterval = (b[body] << 8) | b[body + 1];
                    break;
                case 0xDA:
                    scanStart = i + 2 + length;
                    break;
            }
            i += 2 + length;
        }
        var packets = new List<RtpPacket>();
        if (scanStart < 0 || width == 0 || (width + 7) / 8 > maxDimensionBlocks || (height + 7) / 8 > maxDimensionBlocks)
            return packets;
        int scanEnd = end;
        if (scanEnd - 2 >= scanStart && b[scanEnd - 2] == 0xFF && b[scanEnd - 1] == 0xD9)
            scanEnd -= 2;
        if (restartInterval > 0)
            type |= 64;
        int tablesLength = 0;
        foreach (var table in tables)
            tablesLength += table.Length;
        for (int offset = 0; scanStart + offset < scanEnd; )
        {
            int headerSize = 8 + (restartInterval > 0 ? 4 : 0) + (offset == 0 && quality >= 128 ? 4 + tablesLength : 0);
            int dataSize = Math.Min(maxPayloadSize - headerSize, scanEnd - scanStart - offset);
            using (var payload = memoryManager.CreateReferencedBytes(headerSize + dataSize))
            {
                byte[] p = payload.Buffer;
                int o = payload.Offset;
                p[o] = 0;
                p[o + 1] = (byte)(offset >> 16);
                p[o + 2] = (byte)(offset >> 8);
                p[o + 3] = (byte)offset;
                p[o + 4] = (byte)type;
                p[o + 5] = quality;
                p[o + 6] = (byte)((width + 7) / 8);
                p[o + 7] = (byte)((height + 7) / 8);
                o += 8;
                if (restartInterval > 0)
                {
                    p[o] = (byte)(restartInterval >> 8);
                    p[o + 1] = (byte)restartInterval;
                    p[o + 2] = 0xFF;
                    p[o + 3] = 0xFF;
                    o += 4;
                }
                if (offset == 0 && quality >= 128)
                {
                    p[o] = 0;
                    p[o + 1] = 0;
                    p[o + 2] = (byte)(tablesLength >> 8);
                    p[o + 3] = (byte)tablesLength;
                    o += 4;
                    foreach (var table in tables)
                    {
                        Buffer.BlockCopy(table, 0, p, o, table.Length);
                        o += table.Length;
                    }
                }
                Buffer.BlockCopy(b, scanStart + offset, p, o, dataSize);
                offset += dataSize;
                using (var bytes = payload.CreateSubReferencedBytes(0, headerSize + dataSize))
                    packets.Add(new RtpPacket(PayloadType, scanStart + offset >= scanEnd, sequenceNumber++, timestamp, 0, bytes));
            }
        }
        return packets;
    }
}

namespace Gardalor.ClientServer.Rtsp.Exceptions
{
    /// <summary>The JPEG picture is coded with Huffman tables other than the standard ones (RFC 2435 can't carry it).</summary>
    public class RtspHuffmanCoeffsException : RtspException
    {
        public RtspHuffmanCoeffsException()
            : base("JPEG picture with non-standard Huffman tables")
        {
        }
    }
}
