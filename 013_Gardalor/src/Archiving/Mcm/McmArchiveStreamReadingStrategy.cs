using System;
using System.Collections.Generic;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>The archive of an .mcm file as an archive receiver reads it: a read position a medium in the track of the channel.</summary>
    public class McmArchiveStreamReadingStrategy : IArchiveStreamReadingStrategy
    {
        private readonly McmReader _reader;
        private readonly Dictionary<MediaTypes, List<McmFrameIndex>> _frames = new Dictionary<MediaTypes, List<McmFrameIndex>>();
        private readonly Dictionary<MediaTypes, int> _positions = new Dictionary<MediaTypes, int>();

        public McmArchiveStreamReadingStrategy(McmReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            _reader = reader;
        }

        /// <summary>
        /// SearchTypes.None: the first frame at or after the time. FULL: the frame nearest the time, from the key frame
        /// before it (video). False when the track has no frame there.
        /// </summary>
        public bool Seek(Guid channelId, MediaTypes mediaType, DateTime timeUtc, SearchTypes searchType)
        {
            var frames = _reader.GetFrames(channelId, mediaType);
            _frames[mediaType] = frames;
            int index = frames.FindIndex(f => f.StartTime.Value >= timeUtc);
            if (searchType == SearchTypes.FULL && frames.Count > 0)
            {
                if (index < 0 || (index > 0 && timeUtc - frames[index - 1].StartTime.Value < frames[index].StartTime.Value - timeUtc))
                    index = index < 0 ? frames.Count - 1 : index - 1;
                while (index > 0 && !frames[index].IsKeyFrame)
                    index--;
            }
            _positions[mediaType] = index;
            return index >= 0;
        }

        public FrameRef Read(MediaTypes mediaType, bool forward)
        {
            List<McmFrameIndex> frames;
            int index;
            if (!_frames.TryGetValue(mediaType, out frames) || !_positions.TryGetValue(mediaType, out index) || index < 0 || index >= frames.Count)
                return null;
            _positions[mediaType] = forward ? index + 1 : index - 1;
            return _reader.ReadFrame(frames[index]);
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }

    /// <summary>The player of an .mcm file: the tracks that it can play.</summary>
    public class McmVideoPlayer : IDisposable
    {
        private readonly McmReader _reader;

        public McmVideoPlayer(IFrameDecodingService frameDecodingService, string fileName, bool sharedAccess)
        {
            _reader = new McmReader(frameDecodingService, fileName, sharedAccess);
        }

        public IList<McmChannel> GetChannels()
        {
            return _reader.GetChannels();
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }

    /// <summary>The decoding service of the .mcm player.</summary>
    public interface IMcmFrameDecodingService : IFrameDecodingService
    {
    }

    public class McmFrameDecodingService : FrameDecodingService, IMcmFrameDecodingService
    {
    }
}
