using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Gardalor;
using TalroRel.Utils;

namespace TalroRel.Flv
{
    /// <summary>
    /// Writes an H.264 / G.711 µ-law FLV stream tag by tag: the file header, the metadata, the AVC decoder
    /// configuration, video and sound tags, and the gateway's own script tags (the wall-clock time of the next
    /// frame, no frames, end of archive). Tag timestamps are milliseconds from the first frame, divided by the
    /// archive speed; they never go back: a frame whose time would not advance the clock (reverse playback,
    /// jitter) is placed one frame interval (1000 / fps) after the previous tag.
    /// </summary>
    public class McFlvWriter
    {
        private const byte AudioTag = 8;
        private const byte VideoTag = 9;
        private const byte ScriptTag = 18;

        /// <summary>Codec 7 (AVC): key frame 0x17, inter frame 0x27.</summary>
        private const byte AvcKeyFrame = 0x17;
        private const byte AvcInterFrame = 0x27;

        /// <summary>Sound format 8 (G.711 µ-law), 16-bit, mono; the rate bits are ignored for G.711 (8 kHz).</summary>
        private const byte G711MuLaw = 0x82;

        private readonly double _frameIntervalMs;
        private readonly double _speed;
        private DateTime _firstTimestamp = DateTime.MinValue;
        private long _lastTagTime = -1;

        public McFlvWriter(double fps, double speed)
        {
            _frameIntervalMs = 1000.0 / (fps > 0 ? fps : 25);
            _speed = speed > 0 ? speed : 1;
        }

        /// <summary>"FLV", version 1, audio and video present, then the first PreviousTagSize (0).</summary>
        public static byte[] GetFlvHeaderBytes()
        {
            return new byte[] { (byte)'F', (byte)'L', (byte)'V', 1, 0x05, 0, 0, 0, 9, 0, 0, 0, 0 };
        }

        /// <summary>The onMetaData tag: H.264 video (codec 7), G.711 µ-law sound (codec 8), 8 kHz mono.</summary>
        public static byte[] GetMetaBytes()
        {
            var body = new MemoryStream();
            Amf.WriteString(body, "onMetaData");
            Amf.WriteEcmaArray(body, new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("duration", 0.0),
                new KeyValuePair<string, object>("videocodecid", 7.0),
                new KeyValuePair<string, object>("audiocodecid", 8.0),
                new KeyValuePair<string, object>("audiosamplerate", 8000.0),
                new KeyValuePair<string, object>("audiosamplesize", 16.0),
                new KeyValuePair<string, object>("stereo", false),
            });
            return BuildTag(ScriptTag, 0, body.ToArray());
        }

        /// <summary>
        /// The AVC sequence header (AVCPacketType 0) built from the SPS and PPS of an I-frame's initialization data
        /// (Annex B NAL units).
        /// </summary>
        public static byte[] GetAvcDecoderConfigurationRecord(byte[] specInitData)
        {
            byte[] sps = null, pps = null;
            foreach (var nal in H264Nal.Split(specInitData, 0, specInitData == null ? 0 : specInitData.Length))
            {
                var type = specInitData[nal.Key] & 0x1F;
                if (type == 7 && sps == null)
                    sps = Slice(specInitData, nal);
                else if (type == 8 && pps == null)
                    pps = Slice(specInitData, nal);
            }
            if (sps == null || pps == null || sps.Length < 4)
                throw new ArgumentException("The I-frame's initialization data carries no SPS and PPS");

            var body = new MemoryStream();
            body.Write(new byte[] { AvcKeyFrame, 0, 0, 0, 0 }, 0, 5);
            body.WriteByte(1);          // configurationVersion
            body.WriteByte(sps[1]);     // AVCProfileIndication
            body.WriteByte(sps[2]);     // profile_compatibility
            body.WriteByte(sps[3]);     // AVCLevelIndication
            body.WriteByte(0xFF);       // 4-byte NAL lengths
            body.WriteByte(0xE1);       // one SPS
            WriteUInt16(body, sps.Length);
            body.Write(sps, 0, sps.Length);
            body.WriteByte(1);          // one PPS
            WriteUInt16(body, pps.Length);
            body.Write(pps, 0, pps.Length);
            return BuildTag(VideoTag, 0, body.ToArray());
        }

        /// <summary>An AVC NALU tag of one frame (Annex B in, 4-byte length prefixes out).</summary>
        public byte[] GetVideoTagBytes(IReferencedBytes frame, bool isIFrame, DateTime timestamp)
        {
            var body = new MemoryStream();
            body.Write(new byte[] { isIFrame ? AvcKeyFrame : AvcInterFrame, 1, 0, 0, 0 }, 0, 5);
            foreach (var nal in H264Nal.Split(frame.Buffer, frame.Offset, frame.Length))
            {
                WriteUInt32(body, nal.Value);
                body.Write(frame.Buffer, nal.Key, nal.Value);
            }
            return BuildTag(VideoTag, GetTagTime(timestamp), body.ToArray());
        }

        /// <summary>A G.711 µ-law sound tag.</summary>
        public byte[] GetSoundTagBytes(IReferencedBytes fragment, DateTime timestamp)
        {
            var body = new byte[fragment.Length + 1];
            body[0] = G711MuLaw;
            Buffer.BlockCopy(fragment.Buffer, fragment.Offset, body, 1, fragment.Length);
            return BuildTag(AudioTag, GetTagTime(timestamp), body);
        }

        /// <summary>The wall-clock time (UTC) of the video tag that follows: onMelneDorTimestamp with an AMF date.</summary>
        public byte[] GetMelneDorTimestampTagBytes(DateTime timestamp)
        {
            return GetEventTag("onMelneDorTimestamp", timestamp, GetTagTime(timestamp));
        }

        /// <summary>The archive has no frames at the requested time: onNoFrames.</summary>
        public byte[] GetNoFramesTagBytes(DateTime timestamp)
        {
            return GetEventTag("onNoFrames", timestamp, CurrentTagTime());
        }

        /// <summary>The archive ended: onMelneDorEndOfArchive.</summary>
        public byte[] GetMelneDorEndOfArchiveTagBytes(DateTime timestamp)
        {
            return GetEventTag("onMelneDorEndOfArchive", timestamp, CurrentTagTime());
        }

        private static byte[] GetEventTag(string name, DateTime timestamp, long tagTime)
        {
            var body = new MemoryStream();
            Amf.WriteString(body, name);
            Amf.WriteDate(body, timestamp);
            return BuildTag(ScriptTag, tagTime, body.ToArray());
        }

        private long CurrentTagTime()
        {
            return Math.Max(0, _lastTagTime);
        }

        private long GetTagTime(DateTime timestamp)
        {
            if (_firstTimestamp == DateTime.MinValue)
                _firstTimestamp = timestamp;
            var time = (long)((timestamp - _firstTimestamp).TotalMilliseconds / _speed);
            if (_lastTagTime >= 0 && time < _lastTagTime)
                time = _lastTagTime + (long)_frameIntervalMs;
            _lastTagTime = time;
            return time;
        }

        /// <summary>Tag header (type, size, timestamp with its extension byte, stream id 0), data, PreviousTagSize.</summary>
        private static byte[] BuildTag(byte type, long time, byte[] data)
        {
            var tag = new byte[11 + data.Length + 4];
            tag[0] = type;
            tag[1] = (byte)(data.Length >> 16);
            tag[2] = (byte)(data.Length >> 8);
            tag[3] = (byte)data.Length;
            tag[4] = (byte)(time >> 16);
            tag[5] = (byte)(time >> 8);
            tag[6] = (byte)time;
            tag[7] = (byte)(time >> 24);
            Buffer.BlockCopy(data, 0, tag, 11, data.Length);
            int size = 11 + data.Length;
            tag[tag.Length - 4] = (byte)(size >> 24);
            tag[tag.Length - 3] = (byte)(size >> 16);
            tag[tag.Length - 2] = (byte)(size >> 8);
            tag[tag.Length - 1] = (byte)size;
            return tag;
        }

        private static byte[] Slice(byte[] buffer, KeyValuePair<int, int> range)
        {
            var slice = new byte[range.Value];
            Buffer.BlockCopy(buffer, range.Key, slice, 0, range.Value);
            return slice;
        }

        private static void WriteUInt16(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        private static void WriteUInt32(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        /// <summary>AMF0 values of the script tags.</summary>
        private static class Amf
        {
            public static void WriteString(Stream stream, string value)
            {
                stream.WriteByte(2);
                WriteRawString(stream, value);
            }

            public static void WriteDate(Stream stream, DateTime value)
            {
                stream.WriteByte(0x0B);
                WriteDouble(stream, (value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
                stream.WriteByte(0);
                stream.WriteByte(0);
            }

            public static void WriteEcmaArray(Stream stream, KeyValuePair<string, object>[] items)
            {
                stream.WriteByte(8);
                WriteUInt32(stream, items.Length);
                foreach (var item in items)
                {
                    WriteRawString(stream, item.Key);
                    if (item.Value is bool)
                    {
                        stream.WriteByte(1);
                        stream.WriteByte((byte)((bool)item.Value ? 1 : 0));
                    }
                    else
                    {
                        stream.WriteByte(0);
                        WriteDouble(stream, (double)item.Value);
                    }
                }
                stream.Write(new byte[] { 0, 0, 9 }, 0, 3);
            }

            private static void WriteRawString(Stream stream, string value)
            {
                var bytes = Encoding.UTF8.GetBytes(value);
                WriteUInt16(stream, bytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }

            private static void WriteDouble(Stream stream, double value)
            {
                var bytes = BitConverter.GetBytes(value);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(bytes);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    /// <summary>Makes the FLV writer of a request, with the frame rate that the main server measures on the channel.</summary>
    public static class FlvWriterFactory
    {
        internal static McFlvWriter CreateMcFlvWriter(GetFrameIntervalParameters parameters)
        {
            return new McFlvWriter(FrameIntervalsHelper.GetAvgFrameInterval(parameters), parameters.IsArchiveMode ? parameters.ArchiveSpeed : 1);
        }
    }

    /// <summary>The NAL units of H.264 Annex B data (start codes 00 00 01 / 00 00 00 01).</summary>
    internal static class H264Nal
    {
        /// <summary>Offset and length of each NAL unit, without its start code; data without start codes is one unit.</summary>
        public static List<KeyValuePair<int, int>> Split(byte[] buffer, int offset, int length)
        {
            var units = new List<KeyValuePair<int, int>>();
            int end = offset + length;
            int start = -1;
            int i = offset;
            while (i + 2 < end)
            {
                if (buffer[i] == 0 && buffer[i + 1] == 0 && buffer[i + 2] == 1)
                {
                    if (start >= 0)
                        units.Add(new KeyValuePair<int, int>(start, TrimZeros(buffer, start, i) - start));
                    start = i + 3;
                    i += 3;
                }
                else
                    i++;
            }
            if (start >= 0)
                units.Add(new KeyValuePair<int, int>(start, end - start));
            else if (length > 0)
                units.Add(new KeyValuePair<int, int>(offset, length));
            return units;
        }

        /// <summary>The end of a unit before the zero bytes that begin the next start code.</summary>
        private static int TrimZeros(byte[] buffer, int start, int end)
        {
            while (end > start && buffer[end - 1] == 0)
                end--;
            return end;
        }
    }
}
