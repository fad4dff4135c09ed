/*
 * Plays back one channel's archive and feeds copies of the received frames into a caller's queue.
 * The constructor builds an ArchivePlayer, registers FrameArrived as its read callback and starts
 * playback from the given parameters. The callback then queues frame copies and latches an end
 * flag that EndOfArchive reads. Dispose stops and disposes the player.
 */
using System;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public class ArchiveFramesProvider : IDisposable, ChannelStreamTask
{
    IArchivePlayer _reader;
    private bool _reachEnd;
    //выполняемая функция
    private void FrameArrived(ArchiveFrameData queuePart)
    {
        try
        {
            // Any value in EnqOfArchive sets the flag, and nothing clears it, so EndOfArchive
            // stays true afterwards. The same piece may still carry a frame, which is queued
            // below.
            if (queuePart.EnqOfArchive.HasValue)
            {
                _reachEnd = true;
            }
            if (queuePart.frame != null)
            {
                _queue.Enqueue(queuePart.frame.GetCopy());
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed, so none propagate back into the player's
            // callback.
            Logger.LogException(ex, "Exception in receiving frames from archive");
        }
    }


    readonly private ArchiveFramesParams _qConfig;
    readonly private IQueueWriter<FrameRef> _queue;
    public IFramesProviderParams GetFramesParams()
    {
        return _qConfig;
    }

    public ArchiveFramesProvider(
        IArchiveFramesReceiverFabric archiveFramesReceiverFabric, 
        ArchiveFramesParams framesProviderParams, 
        IQueueWriter<FrameRef> queue)
    {
        _qConfig = framesProviderParams;
        _queue = queue;

        _reader = new ArchivePlayer(archiveFramesReceiverFabric, framesProviderParams.ChannelId, framesProviderParams.CurrentUser, null, false);
        _reader.SetReadCallback((channelId, frameData) => FrameArrived(frameData));

        // считаем конец архива достигнутым, если !isForward или скорость >= 2
        bool seemsLikeEndOfArchive = !framesProviderParams.IsForward
                                     || framesProviderParams.ArchiveSpeed >= 2.0;
        // Example: forward at speed 1 sets neither flag, speed 4 sets only the end flag, and speed
        // 16 sets both. Going backward always sets the end flag.
        bool brokenStreamScript = framesProviderParams.ArchiveSpeed > 10.0;

        int streamMask = FrameHeaderBuilder.HighPriorityStreamMask;

        _reader.Play(
            framesProviderParams.IsForward,
            framesProviderParams.ArchiveSpeed,
            true,
            framesProviderParams.IsSoundOn,
            streamMask,
            framesProviderParams.EarliestAvailableArchiveStartTime,
            seemsLikeEndOfArchive,
            brokenStreamScript,
            false,
            framesProviderParams.SearchType);
    }



    public void Dispose()
    {
        try
        {
            _reader.Stop();    
            ((IDisposable)_reader).Dispose();
            _reader = null;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, "ArchiveFramesProvider->Dispose");
        }
    }



    public bool EndOfArchive
    {
        get
        {
            return _reachEnd;
        }
    }
}
