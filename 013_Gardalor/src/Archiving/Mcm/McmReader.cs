using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Gardalor.Config;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Reads an .mcm file: archive exported from several channels into one file, a track a channel.
    /// Layout (little-endian, strings as BinaryWriter writes them: 7-bit length, UTF-8):
    ///   "MCM1"; Int32 track count;
    ///   each track: 16-byte channel Guid, channel name, Int32 rotation mode (RotationModes);
    ///   then frame records to the end of the file, in time order, each: Int32 track index,
    ///   Int32 encoding (FrameEncodingFormats), Int64 time (UTC ticks), Int32 length + the codec's
    ///   initialisation data (H.264 / MPEG-4 key frames; else 0), Int32 length + the frame's data, and for
    ///   sound frames Int32 samples per second, Int32 bits per sample, Int32 channels.
    /// Opening the file reads its tracks and indexes its frames; frames are read from the file when asked.
    /// </summary>
    public class McmReader : IDisposable
    {
        public const string Signature = "MCM1";

        private static readonly Dictionary<FrameEncodingFormats, Func<RawFrame>> FrameTypes = new Dictionary<FrameEncodingFormats, Func<RawFrame>>
        {
            { FrameEncodingFormats.MJPEG, () => new RawMJPEGFrame() },
            { FrameEncodingFormats.H264_I, () => new RawH264IFrame() },
            { FrameEncodingFormats.H264_P, () => new RawH264PFrame() },
            { FrameEncodingFormats.MPEG4_I, () => new RawMPEG4IFrame() },
            { FrameEncodingFormats.MPEG4_P, () => new RawMPEG4PFrame() },
            { FrameEncodingFormats.G711A, () => new RawG711AFrame() },
            { FrameEncodingFormats.G711U, () => new RawG711UFrame() },
            { FrameEncodingFormats.PCM, () => new RawPCMFrame() },
            { FrameEncodingFormats.AAC, () => new RawAACFrame() },
        };

        private readonly IFrameDecodingService _frameDecodingService;
        private readonly FileStream _file;
        private readonly BinaryReader _reader;
        private readonly List<McmChannel> _channels = new List<McmChannel>();
        private readonly Dictionary<Guid, List<McmFrameIndex>> _video = new Dictionary<Guid, List<McmFrameIndex>>();
        private readonly Dictionary<Guid, List<McmFrameIndex>> _sound = new Dictionary<Guid, List<McmFrameIndex>>();

        /// <param name="sharedAccess">Others may write the file while it is open (else they may only read it).</param>
        public McmReader(IFrameDecodingService frameDecodingService, string fileName, bool sharedAccess)
        {
            _frameDecodingService = frameDecodingService;
            _file = new FileStream(fileName, FileMode.Open, FileAccess.Read, sharedAccess ? FileShare.ReadWrite : FileShare.Read);
            _reader = new BinaryReader(_file, Encoding.UTF8);
            try
            {
                ReadHeader();
                IndexFrames();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public string FileName
        {
            get { return _file.Name; }
        }

        /// <summary>The decoding service that the file's readers decode its frames with.</summary>
        public IFrameDecodingService FrameDecodingService
        {
            get { return _frameDecodingService; }
        }

        /// <summary>The tracks in the order of the file.</summary>
        public IList<McmChannel> GetChannels()
        {
            return _channels.AsReadOnly();
        }

        /// <summary>The video frames of each track, in time order; each runs until the next one (the last ends at its own time).</summary>
        public Dictionary<Guid, List<McmFrameIndex>> GetTrackFramesIndexes()
        {
            return _video;
        }

        /// <summary>The indexed frames of the channel's medium, in time order (empty when the file has none).</summary>
        public List<McmFrameIndex> GetFrames(Guid channelId, MediaTypes mediaType)
        {
            List<McmFrameIndex> frames;
            return (mediaType == MediaTypes.Sound ? _sound : _video).TryGetValue(channelId, out frames) ? frames : new List<McmFrameIndex>();
        }

        /// <summary>Reads the frame that the index entry points at.</summary>
        public FrameRef ReadFrame(McmFrameIndex index)
        {
            lock (_reader)
            {
                _file.Position = index.Position.Offset;
                int track = _reader.ReadInt32();
                var encoding = (FrameEncodingFormats)_reader.ReadInt32();
                var time = new DateTime(_reader.ReadInt64(), DateTimeKind.Utc);
                byte[] spec = ReadBlock();
                byte[] data = ReadBlock();
                Func<RawFrame> create;
                if (!FrameTypes.TryGetValue(encoding, out create))
                    throw new InvalidDataException("Unknown frame encoding " + encoding + " in " + FileName);
                RawFrame frame = create();
                frame.TimeStamp = time;
                frame.UndecodedRefData = new ReferencedBytes(data);
                var sound = frame as RawSoundFrame;
                if (sound != null)
                {
                    sound.SamplesPerSecond = _reader.ReadInt32();
                    sound.BitsPerSample = _reader.ReadInt32();
                    sound.Channels = _reader.ReadInt32();
                }
                if (spec.Length > 0)
                {
                    var h264 = frame as RawH264IFrame;
                    if (h264 != null)
                        h264.SpecInitData = spec;
                    var mpeg4 = frame as RawMPEG4IFrame;
                    if (mpeg4 != null)
                        mpeg4.SpecInitData = spec;
                }
                return new FrameRef(RawFrameWrapper.CreateFromRawFrame(frame), _channels[track].ChannelId);
            }
        }

        private void ReadHeader()
        {
            if (Encoding.ASCII.GetString(_reader.ReadBytes(4)) != Signature)
                throw new InvalidDataException(FileName + " is not an MCM file");
            int count = _reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var channelId = new Guid(_reader.ReadBytes(16));
                string name = _reader.ReadString();
                var rotation = (RotationModes)_reader.ReadInt32();
                _channels.Add(new McmChannel(channelId, name, rotation));
                _video[channelId] = new List<McmFrameIndex>();
                _sound[channelId] = new List<McmFrameIndex>();
            }
        }

        private void IndexFrames()
        {
            while (_file.Position < _file.Length)
            {
                long offset = _file.Position;
                int track = _reader.ReadInt32();
                var encoding = (FrameEncodingFormats)_reader.ReadInt32();
                var time = new DateTime(_reader.ReadInt64(), DateTimeKind.Utc);
                Skip(_reader.ReadInt32());
                Skip(_reader.ReadInt32());
                if (track < 0 || track >= _channels.Count)
                    throw new InvalidDataException("Frame of an unknown track at " + offset + " in " + FileName);
                bool isSound = IsSound(encoding);
                if (isSound)
                    Skip(12);
                var channel = _channels[track];
                var frames = (isSound ? _sound : _video)[channel.ChannelId];
                var position = new ArchivePos(offset);
                if (frames.Count > 0)
                    frames[frames.Count - 1].EndTime = time;
                frames.Add(new McmFrameIndex(position, time, IsKey(encoding)));
                if (isSound && channel.AudioStream.Equals(ArchivePos.Empty))
                    channel.AudioStream = position;
            }
        }

        private byte[] ReadBlock()
        {
            int length = _reader.ReadInt32();
            byte[] block = _reader.ReadBytes(length);
            if (block.Length != length)
                throw new EndOfStreamException("A frame of " + FileName + " is cut short");
            return block;
        }

        private void Skip(int count)
        {
            if (count < 0 || _file.Position + count > _file.Length)
                throw new EndOfStreamException("A frame of " + FileName + " is cut short");
            _file.Position += count;
        }

        private static bool IsSound(FrameEncodingFormats encoding)
        {
            return encoding == FrameEncodingFormats.G711A || encoding == FrameEncodingFormats.G711U || encoding == FrameEncodingFormats.PCM
                   || encoding == FrameEncodingFormats.AAC;
        }

        private static bool IsKey(FrameEncodingFormats encoding)
        {
            return encoding != FrameEncodingFormats.H264_P && encoding != FrameEncodingFormats.MPEG4_P;
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }

    /// <summary>A track of an .mcm file: the channel it was exported from.</summary>
    public class McmChannel
    {
        private readonly string _name;

        public McmChannel(Guid channelId, string name, RotationModes archiveRotationMode)
        {
            ChannelId = channelId;
            _name = name;
            ArchiveRotationMode = archiveRotationMode;
            AudioStream = ArchivePos.Empty;
        }

        public Guid ChannelId { get; private set; }

        public RotationModes ArchiveRotationMode { get; private set; }

        /// <summary>Where the track's sound begins in the file; ArchivePos.Empty when it has none.</summary>
        public ArchivePos AudioStream { get; internal set; }

        public string GetChannelName()
        {
            return _name;
        }
    }

    /// <summary>A frame of a track: where it is in the file and the time it covers.</summary>
    public class McmFrameIndex
    {
        public McmFrameIndex(ArchivePos position, DateTime time, bool isKeyFrame)
        {
            Position = position;
            StartTime = time;
            EndTime = time;
            IsKeyFrame = isKeyFrame;
        }

        public ArchivePos Position { get; private set; }

        public DateTime? StartTime { get; private set; }

        /// <summary>The time of the track's next frame; the frame's own time for the last one.</summary>
        public DateTime? EndTime { get; internal set; }

        public bool IsKeyFrame { get; private set; }
    }

    /// <summary>A position in an archive file.</summary>
    public class ArchivePos : IEquatable<ArchivePos>
    {
        public static readonly ArchivePos Empty = new ArchivePos(-1);

        public ArchivePos(long offset)
        {
            Offset = offset;
        }

        public long Offset { get; private set; }

        public bool Equals(ArchivePos other)
        {
            return other != null && Offset == other.Offset;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ArchivePos);
        }

        public override int GetHashCode()
        {
            return Offset.GetHashCode();
        }
    }
}
