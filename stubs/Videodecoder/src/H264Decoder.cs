// Stand-in for the codec SDK's H.264 decoder (an FFmpeg-based decoder that cannot be had here). It reads what it can
// from the stream itself: the picture size from the sequence parameter set (with cropping); each access unit is
// rendered as a grey picture of that size whose 16x16 blocks take their brightness from the frame's slice data, so
// that different frames give different pictures.
using System;
using System.Collections.Generic;
using GorizontSdk.Codec.Videodecoder.Types;

namespace GorizontSdk.Codec.Videodecoder.Types
{
    /// <summary>A decoded picture: 8-bit luma, Width x Height, rows of Width bytes.</summary>
    public class DecodedPicture
    {
        public DecodedPicture(int width, int height, byte[] luma)
        {
            Width = width;
            Height = height;
            Luma = luma;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public byte[] Luma { get; private set; }
    }
}

namespace GorizontSdk.Codec.Videodecoder
{
    /// <summary>Decodes the access units (Annex B) of one H.264 stream; the size comes from the last SPS seen.</summary>
    public class H264Decoder
    {
        private int _width;
        private int _height;

        /// <summary>The picture of the access unit, or null while no SPS has given the size or when it has no slice.</summary>
        public DecodedPicture Decode(byte[] buffer, int offset, int length)
        {
            int sliceStart = -1, sliceLength = 0;
            foreach (var nal in SplitNals(buffer, offset, length))
            {
                int type = buffer[nal.Key] & 0x1F;
                if (type == 7 && nal.Value > 4)
                    TryParseSps(buffer, nal.Key, nal.Value);
                else if ((type == 1 || type == 5) && sliceStart < 0)
                {
                    sliceStart = nal.Key;
                    sliceLength = nal.Value;
                }
            }
            if (sliceStart < 0 || _width <= 0 || _height <= 0)
                return null;
            var luma = new byte[_width * _height];
            int mbsX = (_width + 15) / 16, mbs = mbsX * ((_height + 15) / 16);
            for (int m = 0; m < mbs; m++)
            {
                int from = (int)((long)sliceLength * m / mbs), to = (int)((long)sliceLength * (m + 1) / mbs);
                long sum = 0;
                for (int i = from; i < to; i++)
                    sum += buffer[sliceStart + i];
                var value = (byte)(32 + (to > from ? sum / (to - from) : 0) * 192 / 255);
                int x0 = (m % mbsX) * 16, y0 = (m / mbsX) * 16;
                for (int y = y0; y < y0 + 16 && y < _height; y++)
                    for (int x = x0; x < x0 + 16 && x < _width; x++)
                        luma[y * _width + x] = value;
            }
            return new DecodedPicture(_width, _height, luma);
        }

        private void TryParseSps(byte[] buffer, int offset, int length)
        {
            var bits = new BitReader(Unescape(buffer, offset + 1, length - 1));
            int profile = bits.Read(8);
            bits.Read(16);
            bits.ReadUe();
            int chroma = 1;
            if (Array.IndexOf(new[] { 100, 110, 122, 244, 44, 83, 86, 118, 128, 138, 139, 134 }, profile) >= 0)
            {
                chroma = bits.ReadUe();
                if (chroma == 3)
                    bits.Read(1);
                bits.ReadUe();
                bits.ReadUe();
                bits.Read(1);
                if (bits.Read(1) == 1)
                {
                    for (int i = 0; i < (chroma == 3 ? 12 : 8); i++)
                    {
                        if (bits.Read(1) == 0)
                            continue;
                        int last = 8, next = 8;
                        for (int j = 0; j < (i < 6 ? 16 : 64); j++)
                        {
                            if (next != 0)
                                next = (last + bits.ReadSe() + 256) % 256;
                            last = next == 0 ? last : next;
                        }
                    }
                }
            }
            bits.ReadUe();
            int pocType = bits.ReadUe();
            if (pocType == 0)
                bits.ReadUe();
            else if (pocType == 1)
            {
                bits.Read(1);
                bits.ReadSe();
                bits.ReadSe();
                int cycle = bits.ReadUe();
                for (int i = 0; i < cycle && i < 256; i++)
                    bits.ReadSe();
            }
            bits.ReadUe();
            bits.Read(1);
            int widthMbs = bits.ReadUe() + 1, heightUnits = bits.ReadUe() + 1;
            int frameMbsOnly = bits.Read(1);
            if (frameMbsOnly == 0)
                bits.Read(1);
            bits.Read(1);
            int left = 0, right = 0, top = 0, bottom = 0;
            if (bits.Read(1) == 1)
            {
                left = bits.ReadUe();
                right = bits.ReadUe();
                top = bits.ReadUe();
                bottom = bits.ReadUe();
            }
            int cropX = chroma == 0 || chroma == 3 ? 1 : 2;
            int cropY = (chroma == 1 ? 2 : 1) * (2 - frameMbsOnly);
            int width = widthMbs * 16 - cropX * (left + right);
            int height = (2 - frameMbsOnly) * heightUnits * 16 - cropY * (top + bottom);
            if (width > 0 && height > 0 && width <= 8192 && height <= 8192)
            {
                _width = width;
                _height = height;
            }
        }

        /// <summary>Offset and length of each NAL unit (start codes 00 00 01 removed).</summary>
        public static List<KeyValuePair<int, int>> SplitNals(byte[] buffer, int offset, int length)
        {
            var units = new List<KeyValuePair<int, int>>();
            int end = offset + length, start = -1;
            for (int i = offset; i + 2 < end; i++)
            {
                if (buffer[i] != 0 || buffer[i + 1] != 0 || buffer[i + 2] != 1)
                    continue;
                if (start >= 0)
                {
                    int stop = i;
                    while (stop > start && buffer[stop - 1] == 0)
                        stop--;
                    units.Add(new KeyValuePair<int, int>(start, stop - start));
                }
                start = i + 3;
                i += 2;
            }
            if (start >= 0 && start < end)
                units.Add(new KeyValuePair<int, int>(start, end - start));
            return units;
        }

        /// <summary>The RBSP: emulation prevention bytes (00 00 03) removed.</summary>
        private static byte[] Unescape(byte[] buffer, int offset, int length)
        {
            var rbsp = new List<byte>(length);
            int zeros = 0;
            for (int i = offset; i < offset + length; i++)
            {
                if (zeros >= 2 && buffer[i] == 3)
                {
                    zeros = 0;
                    continue;
                }
                zeros = buffer[i] == 0 ? zeros + 1 : 0;
                rbsp.Add(buffer[i]);
            }
            return rbsp.ToArray();
        }

        private class BitReader
        {
            private readonly byte[] _data;
            private int _bit;

            public BitReader(byte[] data)
            {
                _data = data;
            }

            public int Read(int count)
            {
                int value = 0;
                while (count-- > 0)
                {
                    int bit = _bit < _data.Length * 8 ? (_data[_bit >> 3] >> (7 - (_bit & 7))) & 1 : 0;
                    _bit++;
                    value = (value << 1) | bit;
                }
                return value;
            }

            public int ReadUe()
            {
                int zeros = 0;
                while (Read(1) == 0 && zeros < 31)
                    zeros++;
                return (1 << zeros) - 1 + Read(zeros);
            }

            public int ReadSe()
            {
                int value = ReadUe();
                return (value & 1) == 1 ? (value + 1) / 2 : -(value / 2);
            }
        }
    }
}
