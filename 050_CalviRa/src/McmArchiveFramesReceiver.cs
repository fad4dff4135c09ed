/*
 * Serves MCM files as an archive source. Both the constructor and the fragments receiver take the
 * shared file storage and decoding service. GetFramesReceiver maps a channel id to the file whose
 * tracks contain it, opens an McmReader on that file and wraps it in a video-only
 * ArchiveFramesReceiver. CreateFragmentsReceiver hands the current file list to an
 * McmFragmentsReceiver. The archive start time query is not supported.
 */
using System;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;

namespace CalviRa
{
    /// <summary>
    /// Координатор печати архива L3
    /// </summary>
    internal class McmArchiveFramesReceiver : IService, McmArchiveFramesReceiverFabric
    {
        private readonly IMcmFilesStorage _mcmFilesStorage;
        private readonly IFrameDecodingService _frameDecodingService;

        /// <summary>
        /// Конструктор
        /// </summary>
        public McmArchiveFramesReceiver(IMcmFilesStorage mcmFilesStorage, IFrameDecodingService frameDecodingService)
        {
            if (mcmFilesStorage == null)
            {
                throw new ArgumentNullException("mcmFilesStorage");
            }

            if (frameDecodingService == null)
            {
                throw new ArgumentNullException("frameDecodingService");
            }

            _mcmFilesStorage = mcmFilesStorage;
            _frameDecodingService = frameDecodingService;
        }


        /// <summary>
        /// Получить получателя кадров архива
        /// </summary>
        public IArchiveFramesReceiver GetFramesReceiver(ArchiveFramesReceiverParams receiverParams, IArchiveFramesDistributor framesDistributor,
            int maxBufferedVideoFrames, User user = null, string forceServerUrl = null)
        {
            var filename = string.Empty;

            // Every file is checked and there is no break, so when several files carry the
            // channel, the last one listed wins. When none does, filename stays empty and is
            // passed to the reader as it is.
            foreach (var fileInfo in _mcmFilesStorage.Files)
            {
                if (fileInfo.TracksInfo.Find(info => info.ChannelId == receiverParams.ChannelId) != null)
                {
                    filename = fileInfo.FileName;
                }
            }

            // The reader is not disposed here; it moves into the reading strategy, which now holds
            // it.
            var reader = new McmReader(_frameDecodingService, filename, true);

            return new ArchiveFramesReceiver(receiverParams, framesDistributor, maxBufferedVideoFrames,
                new McmArchiveStreamReadingStrategy(reader), ArchiveChannelType.VideoOnly);
        }

        /// <summary>
        /// Создать получателя фрагментов
        /// </summary>
        public IFragmentsReceiver CreateFragmentsReceiver(AuthInfo authInfo)
        {
            // The files list is read at this call, so the receiver sees the storage as it stands
            // at that moment.
            return new McmFragmentsReceiver(_frameDecodingService, _mcmFilesStorage.Files);
        }

        /// <summary>
        /// Время старта архива
        /// </summary>
        public DateTime GetArchiveActualStartTime(Guid channelId, AuthInfo authInfo)
        {
            // Always throws NotSupportedException, for any channel and credentials.
            throw new NotSupportedException();
        }
    }
}
