/*
 * Builds video fragments for one channel from an MCM file. GetOriginalFragments finds the file
 * whose tracks contain the requested id, opens an McmReader on it and reads each track's frame
 * index. It then turns each index entry of the matching track into one fragment. An empty list is
 * returned when no file or no track matches.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using CallevelGorizontSDK;

namespace CalviRa
{
    /// <summary>
    /// Класс-получатель фрагментов
    /// </summary>
    internal class McmFragmentsReceiver : IFragmentsReceiver
    {
        private readonly IFrameDecodingService _frameDecodingService;
        private readonly IEnumerable<McmFileInfo> _mcmFilesInfo;

        /// <summary>
        /// Конструктор
        /// </summary>
        public McmFragmentsReceiver(IFrameDecodingService frameDecodingService, IEnumerable<McmFileInfo> mcmFilesInfo) 
        {
            if (frameDecodingService == null)
            {
                throw new ArgumentNullException("frameDecodingService");
            }

            _frameDecodingService = frameDecodingService;
            _mcmFilesInfo = mcmFilesInfo;
        }

        /// <summary>
        /// Получить ORIGINAL-фрагменты
        /// </summary>
        public List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime, int maxObjectsNum,
            AuthInfo authInfo)
        {
            var filename = string.Empty;

            // As in McmArchiveFramesReceiver, the last file that carries the channel is used.
            foreach (var fileInfo in _mcmFilesInfo)
            {
                if (fileInfo.TracksInfo.Find(info => info.ChannelId == srcId) != null)
                {
                    filename = fileInfo.FileName;
                }
            }

            if (string.IsNullOrEmpty(filename))
                return new List<VideoFragment>();

            // The reader is disposed as soon as the index has been read; the fragments keep only
            // ids and times.
            using (var reader = new McmReader(_frameDecodingService, filename, true))
            {
                var tracks = reader.GetTrackFramesIndexes();

                // Each key is a track id. Only the track equal to srcId is turned into fragments,
                // and the method returns at once, so at most one track is used.
                foreach (var trackPair in tracks)
                {
                    //ищем трэк по запрошенной ссылке
                    if (trackPair.Key != srcId) continue;

                    var outputList = new List<VideoFragment>();

                    // Each index entry gives one Normal fragment with a fresh Guid, running from
                    // its StartTime to its EndTime. For example, a track with three entries gives
                    // three fragments. Both times are read through .Value, so each entry must have
                    // both.
                    foreach (var frame in trackPair.Value)
                    {
                        outputList.Add(new VideoFragment(Guid.NewGuid(), new FrameLink(trackPair.Key, frame.StartTime.Value, null),
                            new FrameLink(trackPair.Key, frame.EndTime.Value, null), FragmentTypes.Normal));
                    }
                    return outputList;
                }
            }

            // Reached when the file opened but its index has no track with srcId.
            return new List<VideoFragment>();
        }
    }
}
