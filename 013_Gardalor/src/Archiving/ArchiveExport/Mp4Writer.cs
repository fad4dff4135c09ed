using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Gardalor.Archiving.ArchiveExport
{
    /// <summary>
    /// Writes an MP4 file (ISO base media): one video track (H.264 'avc1' or JPEG pictures 'jpeg') and, if given,
    /// one sound track of G.711 mu-law at 8 kHz ('ulaw'). The media go into 'mdat' as they come; the index ('moov')
    /// follows at the end.
    /// </summary>
    internal class Mp4Writer : IDisposable
    {
        private const int MovieTimescale = 1000;
        private const int SoundRate = 8000;

        private class VideoSample
        {
            public long Offset;
            public int Size;
            public int DurationMs;
            public bool IsKey;
        }

        private class SoundChunk
        {
            public long Offset;
            public int Samples;
        }

        private readonly Stream _stream;
        private readonly long _mdatStart;
        private readonly List<VideoSample> _video = new List<VideoSample>();
        private readonly List<SoundChunk> _sound = new List<SoundChunk>();
        private bool _finished;

        public Mp4Writer(Stream stream)
        {
            _stream = stream;
            WriteBox("ftyp", w =>
            {
                w.Write(Encoding.ASCII.GetBytes("isom"));
                WriteUInt32(w, 0x200);
                w.Write(Encoding.ASCII.GetBytes("isomiso2avc1mp41"));
            });
            _mdatStart = _stream.Position;
            var header = new byte[8];
            header[3] = 8;
            Encoding.ASCII.GetBytes("mdat", 0, 4, header, 4);
            _stream.Write(header, 0, 8);
        }

        /// <summary>"avc1" (then Sps and Pps are set) or "jpeg".</summary>
        public string VideoFormat { get; set; }
        public byte[] Sps { get; set; }
        public byte[] Pps { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public void AddVideoSample(byte[] data, int durationMs, bool isKey)
        {
            _video.Add(new VideoSample { Offset = _stream.Position, Size = data.Length, DurationMs = Math.Max(1, durationMs), IsKey = isKey });
            _stream.Write(data, 0, data.Length);
        }

        /// <summary>G.711 mu-law bytes at 8 kHz, mono.</summary>
        public void AddSound(byte[] muLaw)
        {
            if (muLaw.Length == 0)
                return;
            _sound.Add(new SoundChunk { Offset = _stream.Position, Samples = muLaw.Length });
            _stream.Write(muLaw, 0, muLaw.Length);
        }

        public int VideoSampleCount
        {
            get { return _video.Count; }
        }

        /// <summary>Closes 'mdat' and writes the index.</summary>
        public void Finish()
        {
            if (_finished)
                return;
            _finished = true;
            long end = _stream.Position;
            long mdatSize = end - _mdatStart;
            _stream.Position = _mdatStart;
            var size = new byte[4];
            WriteBigEndian(size, 0, (uint)mdatSize);
            _stream.Write(size, 0, 4);
            _stream.Position = end;

            long videoDuration = 0;
            foreach (var sample in _video)
                videoDuration += sample.DurationMs;
            long soundSamples = 0;
            foreach (var chunk in _sound)
                soundSamples += chunk.Samples;
            long soundDurationMs = soundSamples * MovieTimescale / SoundRate;
            bool hasSound = _sound.Count > 0;
            WriteBox("moov", w =>
            {
                WriteFullBox(w, "mvhd", 0, 0, b =>
                {
                    WriteUInt32(b, 0);
                    WriteUInt32(b, 0);
                    WriteUInt32(b, MovieTimescale);
                    WriteUInt32(b, (uint)Math.Max(videoDuration, soundDurationMs));
                    WriteUInt32(b, 0x00010000);
                    WriteUInt16(b, 0x0100);
                    b.Write(new byte[10]);
                    WriteMatrix(b);
                    b.Write(new byte[24]);
                    WriteUInt32(b, hasSound ? 3u : 2u);
                });
                WriteTrack(w, 1, videoDuration, true);
                if (hasSound)
                    WriteTrack(w, 2, soundDurationMs, false);
            });
        }

        private void WriteTrack(BinaryWriter w, uint trackId, long durationMs, bool video)
        {
            WriteNested(w, "trak", t =>
            {
                WriteFullBox(t, "tkhd", 0, 3, b =>
                {
                    WriteUInt32(b, 0);
                    WriteUInt32(b, 0);
                    WriteUInt32(b, trackId);
                    WriteUInt32(b, 0);
                    WriteUInt32(b, (uint)durationMs);
                    b.Write(new byte[8]);
                    WriteUInt16(b, 0);
                    WriteUInt16(b, 0);
                    WriteUInt16(b, video ? (ushort)0 : (ushort)0x0100);
                    WriteUInt16(b, 0);
                    WriteMatrix(b);
                    WriteUInt32(b, video ? (uint)Width << 16 : 0);
                    WriteUInt32(b, video ? (uint)Height << 16 : 0);
                });
                WriteNested(t, "mdia", m =>
                {
                    uint timescale = video ? (uint)MovieTimescale : SoundRate;
                    WriteFullBox(m, "mdhd", 0, 0, b =>
                    {
                        WriteUInt32(b, 0);
                        WriteUInt32(b, 0);
                        WriteUInt32(b, timescale);
                        WriteUInt32(b, video ? (uint)durationMs : (uint)(durationMs * SoundRate / MovieTimescale));
                        WriteUInt16(b, 0x55C4);
                        WriteUInt16(b, 0);
                    });
                    WriteFullBox(m, "hdlr", 0, 0, b =>
                    {
                        WriteUInt32(b, 0);
                        b.Write(Encoding.ASCII.GetBytes(video ? "vide" : "soun"));
                        b.Write(new byte[12]);
                        b.Write(Encoding.ASCII.GetBytes(video ? "VideoHandler\0" : "SoundHandler\0"));
                    });
                    WriteNested(m, "minf", i =>
                    {
                        if (video)
                            WriteFullBox(i, "vmhd", 0, 1, b => b.Write(new byte[8]));
                        else
                            WriteFullBox(i, "smhd", 0, 0, b => b.Write(new byte[4]));
                        WriteNested(i, "dinf", d => WriteFullBox(d, "dref", 0, 0, b =>
                        {
                            WriteUInt32(b, 1);
                            WriteFullBox(b, "url ", 0, 1, u => { });
                        }));
                        WriteNested(i, "stbl", s =>
                        {
                            if (video)
                                WriteVideoTables(s);
                            else
                                WriteSoundTables(s);
                        });
                    });
                });
            });
        }

        private void WriteVideoTables(BinaryWriter s)
        {
            WriteFullBox(s, "stsd", 0, 0, b =>
            {
                WriteUInt32(b, 1);
                WriteNested(b, VideoFormat ?? "jpeg", e =>
                {
                    e.Write(new byte[6]);
                    WriteUInt16(e, 1);
                    e.Write(new byte[16]);
                    WriteUInt16(e, (ushort)Width);
                    WriteUInt16(e, (ushort)Height);
                    WriteUInt32(e, 0x00480000);
                    WriteUInt32(e, 0x00480000);
                    WriteUInt32(e, 0);
                    WriteUInt16(e, 1);
                    e.Write(new byte[32]);
                    WriteUInt16(e, 0x0018);
                    WriteUInt16(e, 0xFFFF);
                    if (VideoFormat == "avc1")
                    {
                        WriteNested(e, "avcC", c =>
                        {
                            c.Write((byte)1);
                            c.Write(Sps[1]);
                            c.Write(Sps[2]);
                            c.Write(Sps[3]);
                            c.Write((byte)0xFF);
                            c.Write((byte)0xE1);
                            WriteUInt16(c, (ushort)Sps.Length);
                            c.Write(Sps);
                            c.Write((byte)1);
                            WriteUInt16(c, (ushort)Pps.Length);
                            c.Write(Pps);
                        });
                    }
                });
            });
            var durations = new List<KeyValuePair<int, int>>();
            foreach (var sample in _video)
            {
                if (durations.Count > 0 && durations[durations.Count - 1].Value == sample.DurationMs)
                    durations[durations.Count - 1] = new KeyValuePair<int, int>(durations[durations.Count - 1].Key + 1, sample.DurationMs);
                else
                    durations.Add(new KeyValuePair<int, int>(1, sample.DurationMs));
            }
            WriteFullBox(s, "stts", 0, 0, b =>
            {
                WriteUInt32(b, (uint)durations.Count);
                foreach (var run in durations)
                {
                    WriteUInt32(b, (uint)run.Key);
                    WriteUInt32(b, (uint)run.Value);
                }
            });
            if (VideoFormat == "avc1")
            {
                var keys = new List<uint>();
                for (int i = 0; i < _video.Count; i++)
                {
                    if (_video[i].IsKey)
                        keys.Add((uint)i + 1);
                }
                WriteFullBox(s, "stss", 0, 0, b =>
                {
                    WriteUInt32(b, (uint)keys.Count);
                    foreach (var key in keys)
                        WriteUInt32(b, key);
                });
            }
            WriteFullBox(s, "stsc", 0, 0, b =>
            {
                WriteUInt32(b, 1);
                WriteUInt32(b, 1);
                WriteUInt32(b, 1);
                WriteUInt32(b, 1);
            });
            WriteFullBox(s, "stsz", 0, 0, b =>
            {
                WriteUInt32(b, 0);
                WriteUInt32(b, (uint)_video.Count);
                foreach (var sample in _video)
                    WriteUInt32(b, (uint)sample.Size);
            });
            WriteFullBox(s, "stco", 0, 0, b =>
            {
                WriteUInt32(b, (uint)_video.Count);
                foreach (var sample in _video)
                    WriteUInt32(b, (uint)sample.Offset);
            });
        }

        private void WriteSoundTables(BinaryWriter s)
        {
            long samples = 0;
            foreach (var chunk in _sound)
                samples += chunk.Samples;
            WriteFullBox(s, "stsd", 0, 0, b =>
            {
                WriteUInt32(b, 1);
                WriteNested(b, "ulaw", e =>
                {
                    e.Write(new byte[6]);
                    WriteUInt16(e, 1);
                    e.Write(new byte[8]);
                    WriteUInt16(e, 1);
                    WriteUInt16(e, 16);
                    WriteUInt16(e, 0);
                    WriteUInt16(e, 0);
                    WriteUInt32(e, (uint)SoundRate << 16);
                });
            });
            WriteFullBox(s, "stts", 0, 0, b =>
            {
                WriteUInt32(b, 1);
                WriteUInt32(b, (uint)samples);
                WriteUInt32(b, 1);
            });
            var runs = new List<KeyValuePair<int, int>>();
            for (int i = 0; i < _sound.Count; i++)
            {
                if (runs.Count == 0 || runs[runs.Count - 1].Value != _sound[i].Samples)
                    runs.Add(new KeyValuePair<int, int>(i + 1, _sound[i].Samples));
            }
            WriteFullBox(s, "stsc", 0, 0, b =>
            {
                WriteUInt32(b, (uint)runs.Count);
                foreach (var run in runs)
                {
                    WriteUInt32(b, (uint)run.Key);
                    WriteUInt32(b, (uint)run.Value);
                    WriteUInt32(b, 1);
                }
            });
            WriteFullBox(s, "stsz", 0, 0, b =>
            {
                WriteUInt32(b, 1);
                WriteUInt32(b, (uint)samples);
            });
            WriteFullBox(s, "stco", 0, 0, b =>
            {
                WriteUInt32(b, (uint)_sound.Count);
                foreach (var chunk in _sound)
                    WriteUInt32(b, (uint)chunk.Offset);
            });
        }

        private void WriteBox(string type, Action<BinaryWriter> content)
        {
            var bytes = BuildBox(type, content);
            _stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteNested(BinaryWriter w, string type, Action<BinaryWriter> content)
        {
            w.Write(BuildBox(type, content));
        }

        private static void WriteFullBox(BinaryWriter w, string type, byte version, uint flags, Action<BinaryWriter> content)
        {
            WriteNested(w, type, b =>
            {
                WriteUInt32(b, ((uint)version << 24) | flags);
                content(b);
            });
        }

        private static byte[] BuildBox(string type, Action<BinaryWriter> content)
        {
            using (var body = new MemoryStream())
            using (var writer = new BinaryWriter(body))
            {
                WriteUInt32(writer, 0);
                writer.Write(Encoding.ASCII.GetBytes(type));
                content(writer);
                writer.Flush();
                var bytes = body.ToArray();
                WriteBigEndian(bytes, 0, (uint)bytes.Length);
                return bytes;
            }
        }

        private static void WriteMatrix(BinaryWriter b)
        {
            foreach (uint value in new uint[] { 0x00010000, 0, 0, 0, 0x00010000, 0, 0, 0, 0x40000000 })
                WriteUInt32(b, value);
        }

        private static void WriteUInt32(BinaryWriter w, uint value)
        {
            var bytes = new byte[4];
            WriteBigEndian(bytes, 0, value);
            w.Write(bytes);
        }

        private static void WriteUInt16(BinaryWriter w, ushort value)
        {
            w.Write((byte)(value >> 8));
            w.Write((byte)value);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }
}
