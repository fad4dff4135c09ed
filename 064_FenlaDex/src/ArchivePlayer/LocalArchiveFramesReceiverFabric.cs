using System;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;

namespace ArchivePlayer
{
    /// <summary>
    /// Frame receiver factory for local playback. Receivers read from the archive file and archive
    /// type currently selected in MainWindow.
    /// </summary>
    public class LocalArchiveFramesReceiverFabric : IArchiveFramesReceiverFabric, IService
    {
        public IArchiveFramesReceiver GetFramesReceiver(ArchiveFramesReceiverParams receiverParams,
            IArchiveFramesDistributor framesDistributor, int maxBufferedVideoFrames, User user = null,
            string forceServerUrl = null)
        {
            // Each call builds a new receiver, so it picks up the current selection. The user and
            // forceServerUrl arguments are ignored.
            return new ArchiveFramesReceiver(receiverParams, framesDistributor, maxBufferedVideoFrames, new McmArchiveStreamReadingStrategy(MainWindow.GetArchiveReader()),MainWindow.GetArchiveType());
        }

        public IFragmentsReceiver CreateFragmentsReceiver(AuthInfo authInfo)
        {
            throw new NotImplementedException();
        }

        public DateTime GetArchiveActualStartTime(Guid channelId, AuthInfo authInfo)
        {
            throw new NotImplementedException();
        }
    }
}
