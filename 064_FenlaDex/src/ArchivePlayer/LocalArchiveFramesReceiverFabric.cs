using System;
using CalviRa;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;

namespace ArchivePlayer
{
    /// <summary>
    /// Frame receiver factory for local playback. Receivers read from the archive file and archive
    /// type currently selected in MainWindow.
    /// </summary>
    public class LocalArchiveFramesReceiverFabric : McmArchiveFramesReceiverFabric, IService
    {
        private readonly IFrameDecodingService _frameDecodingService;
        private volatile McmFileInfo _archiveFile;

        public LocalArchiveFramesReceiverFabric(IFrameDecodingService frameDecodingService)
        {
            if (frameDecodingService == null)
                throw new ArgumentNullException("frameDecodingService");
            _frameDecodingService = frameDecodingService;
        }

        /// <summary>The archive file chosen in MainWindow (as the MCM player's file storage read it): what the receivers made from now on read.</summary>
        public void SelectArchive(McmFileInfo archiveFile)
        {
            _archiveFile = archiveFile;
        }

        public IArchiveFramesReceiver GetFramesReceiver(ArchiveFramesReceiverParams receiverParams,
            IArchiveFramesDistributor framesDistributor, int maxBufferedVideoFrames, User user = null,
            string forceServerUrl = null)
        {
            // Each call builds a new receiver, so it picks up the current selection. The user and
            // forceServerUrl arguments are ignored. The archive files hold each channel's video and sound.
            return new ArchiveFramesReceiver(receiverParams, framesDistributor, maxBufferedVideoFrames, new McmArchiveStreamReadingStrategy(new McmReader(_frameDecodingService, _archiveFile.FileName, true)), ArchiveChannelType.Default);
        }

        /// <summary>The recorded fragments of the chosen file's channels (the MCM player's receiver over that file).</summary>
        public IFragmentsReceiver CreateFragmentsReceiver(AuthInfo authInfo)
        {
            return new McmFragmentsReceiver(_frameDecodingService, new[] { _archiveFile });
        }

        public DateTime GetArchiveActualStartTime(Guid channelId, AuthInfo authInfo)
        {
            throw new NotImplementedException();
        }
    }
}
