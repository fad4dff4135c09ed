/*
 * Wires up the RTSP server: a config provider built from the MJPEG flag, authorizator and channel
 * config feeds a source storage, which the server listening on the TCP port uses.
 */
using System;
using Gardalor.Config;

public class RtspService : IDisposable
{
    private readonly FrameDecodingService _frameDecodingService;
    private readonly RtspServer _rtspListener;
    /// <summary>
    /// The same timeout is given to both the source storage and the server. Port 554 is the
    /// standard RTSP port.
    /// </summary>
    public RtspService(ArchiveFramesReceiverFactory archiveFramesReceiverFabric, FrameDecodingService frameDecodingService, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader, bool isMjpegAllowed, int tcpPort = 554, int timeoutMs = 30000)
    {
        if (archiveFramesReceiverFabric == null)
        {
            throw new ArgumentNullException("archiveFramesReceiverFabric");
        }

        if (frameDecodingService == null)
        {
            throw new ArgumentNullException("frameDecodingService");
        }

        _frameDecodingService = frameDecodingService;
        var configsProvider = new RtspServerConfigsProvider(isMjpegAllowed, authorizator, channelsConfigReader);
        var sourceStorage = new RtspSourceStorage(timeoutMs, configsProvider, archiveFramesReceiverFabric, _frameDecodingService);
        _rtspListener = new RtspServer(sourceStorage, tcpPort, timeoutMs);
    }

    public void Dispose()
    {
        _rtspListener.Dispose();
    }

    /// <summary>
    /// Forwards straight to the server; the storage and provider built here are reached only
    /// through it.
    /// </summary>
    public void Reset()
    {
        _rtspListener.Reset();
    }
}
