using System;
using System.Collections.Generic;

namespace Gardalor.Archiving.ArchiveExport
{
    /// <summary>What an export reads from the pictures: H.264 units (Annex B) and their sizes, JPEG sizes.</summary>
    internal static class VideoBitstream
    {
        /// <summary>The NAL units of an Annex B stream (start codes 00 00 01 / 00 00 00 01); the whole buffer when it has none.</summary>
        public static List<byte[]> SplitNalUnits(byte[] data, int offset, int length)
        {
            var starts = new List<int>();
            int end = offset + length;
            for (int i = offset; i + 2 < end; i++)
            {
                if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1)
                {
                    starts.Add(i + 3);
                    i += 2;
                }
            }
            var units = new List<byte[]>();
            if (starts.Count == 0)
            {
                var whole = new byte[length];
                Buffer.BlockCopy(data, offset, whole, 0, length);
                units.Add(whole);
                return units;
            }
            for (int k = 0; k < starts.Count; k++)
            {
                int unitEnd = k + 1 < starts.Count ? starts[k + 1] - 3 : end;
                while (unitEnd > starts[k] && data[unitEnd - 1] == 0)
                    unitEnd--;
                if (unitEnd <= starts[k])
                    continue;
                var unit = new byte[unitEnd - starts[k]];
                Buffer.BlockCopy(data, starts[k], unit, 0, unit.Length);
                units.Add(unit);
            }
            return units;
        }

        /// <summary>The picture size that an H.264 sequence parameter set (a NAL unit of type 7) gives.</summary>
        public static bool TryGetSpsSize(byte[] sps, out int width, out int height)
        {
            width = height = 0;
            try
            {
                var r = new BitReader(RemoveEmulationPrevention(sps), 1);
                int profile = r.Bits(8);
                r.Bits(16);
                r.Ue();
                int chroma = 1;
                bool separateColourPlane = false;
                if (Array.IndexOf(new[] { 100, 110, 122, 244, 44, 83, 86, 118, 128, 138, 139, 134, 135 }, profile) >= 0)
                {
                    chroma = r.Ue();
                    if (chroma == 3)
                        separateColourPlane = r.Bits(1) == 1;
                    r.Ue();
                    r.Ue();
                    r.Bits(1);
                    if (r.Bits(1) == 1)
                    {
                        for (int i = 0; i < (chroma == 3 ? 12 : 8); i++)
                        {
                            if (r.Bits(1) == 0)
                                continue;
                            int last = 8, next = 8;
                            for (int j = 0; j < (i < 6 ? 16 : 64) && next != 0; j++)
                            {
                                next = (last + r.Se() + 256) % 256;
                                last = next == 0 ? last : next;
                            }
                        }
                    }
                }
                r.Ue();
                int pocType = r.Ue();
                if (pocType == 0)
                    r.Ue();
                else if (pocType == 1)
                {
                    r.Bits(1);
                    r.Se();
                    r.Se();
                    int cycle = r.Ue();
                    for (int i = 0; i < cycle; i++)
                        r.Se();
                }
                r.Ue();
                r.Bits(1);
                int widthMbs = r.Ue() + 1;
                int heightUnits = r.Ue() + 1;
                int frameMbsOnly = r.Bits(1);
                if (frameMbsOnly == 0)
                    r.Bits(1);
                r.Bits(1);
                int cropLeft = 0, cropRight = 0, cropTop = 0, cropBottom = 0;
                if (r.Bits(1) == 1)
                {
                    cropLeft = r.Ue();
                    cropRight = r.Ue();
                    cropTop = r.Ue();
                    cropBottom = r.Ue();
                }
                int arrayType = separateColourPlane ? 0 : chroma;
                int cropUnitX = arrayType == 0 ? 1 : (chroma == 3 ? 1 : 2);
                int cropUnitY = (arrayType == 0 ? 1 : (chroma == 1 ? 2 : 1)) * (2 - frameMbsOnly);
                width = widthMbs * 16 - (cropLeft + cropRight) * cropUnitX;
                height = (2 - frameMbsOnly) * heightUnits * 16 - (cropTop + cropBottom) * cropUnitY;
                return width > 0 && height > 0;
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }
        }

        /// <summary>The picture size in the frame header (SOFn) of a JPEG picture.</summary>
        public static bool TryGetJpegSize(byte[] data, int offset, int length, out int width, out int height)
        {
            width = height = 0;
            int end = offset + length;
            int i = offset + 2;
            while (i + 8 < end)
            {
                if (data[i] != 0xFF)
                {
                    i++;
                    continue;
                }
                byte marker = data[i + 1];
                if (marker == 0xFF || marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    i++;
                    continue;
                }
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + ((data[i + 2] << 8) | data[i + 3]);
            }
            return false;
        }

        private static byte[] RemoveEmulationPrevention(byte[] nal)
        {
            var result = new List<byte>(nal.Length);
            int zeros = 0;
            foreach (byte b in nal)
            {
                if (zeros >= 2 && b == 3)
                {
                    zeros = 0;
                    continue;
                }
                zeros = b == 0 ? zeros + 1 : 0;
                result.Add(b);
            }
            return result.ToArray();
        }

        private class BitReader
        {
            private readonly byte[] _data;
            private int _bit;

            public BitReader(byte[] data, int startByte)
            {
                _data = data;
                _bit = startByte * 8;
            }

            public int Bits(int count)
            {
                int value = 0;
                for (int i = 0; i < count; i++, _bit++)
                    value = (value << 1) | ((_data[_bit >> 3] >> (7 - (_bit & 7))) & 1);
                return value;
            }

            public int Ue()
            {
                int zeros = 0;
                while (Bits(1) == 0)
                    zeros++;
                return (1 << zeros) - 1 + Bits(zeros);
            }

            public int Se()
            {
                int k = Ue();
                return (k & 1) == 1 ? (k + 1) / 2 : -(k / 2);
            }
        }
    }
}
