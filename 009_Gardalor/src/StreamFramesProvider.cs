/*
 * Connects a live camera channel to a caller's frame queue and disconnects it on Dispose. The
 * constructor looks up the server's real-time channel and attaches the queue to the main or
 * alternative video stream under one key. If sound is on, it also attaches the queue to the
 * matching sound stream under a second key. Dispose detaches the same streams, recomputing them
 * from the stored parameters.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Идет тандемом с StreamFramesParams
/// </summary>
public class StreamFramesProvider : IDisposable, ChannelStreamTask
{
    private RealTimeCameraChannel _channel;
    /// <summary>
    /// The two keys are fresh per instance, so Dispose can detach exactly the entries attached
    /// here.
    /// </summary>
    readonly Guid _queue_key = Guid.NewGuid();
    readonly Guid _q_sound_key = Guid.NewGuid();
    readonly private StreamFramesParams _qConfig;
    public IFramesProviderParams GetFramesParams()
    {
        return _qConfig;  
    }

    public StreamFramesProvider(
        StreamFramesParams framesProviderParams,
        IQueueWriter<FrameRef> queue)
    {
        if (framesProviderParams == null)
        {
            throw new ArgumentNullException("framesProviderParams");
        }
        if (queue == null)
        {
            throw new ArgumentNullException("queue");
        }

        _qConfig = framesProviderParams;

        // канал
        _channel = ServerContext.GetServerRealTimeCameraChannel(framesProviderParams.ChannelId);

        // Any StreamType other than Main selects the alternative streams, for both video and
        // sound.
        _channel.AttachFrameQueue(
            framesProviderParams.StreamType == Gardalor.StreamTypes.Main
            ? Gardalor.IpDevices.ChannelStreamTypes.MainVideo
            : Gardalor.IpDevices.ChannelStreamTypes.AlternativeVideo
            ,
            _queue_key, queue);

        if (framesProviderParams.IsSoundOn)
        {
            _channel.AttachFrameQueue(
                framesProviderParams.StreamType == Gardalor.StreamTypes.Main
                ? Gardalor.IpDevices.ChannelStreamTypes.MainSound
                : Gardalor.IpDevices.ChannelStreamTypes.AlternativeSound,
                _q_sound_key, queue);
        }
    }



    /// <summary>
    /// Обеспечивает отсоедениение очереди прилета наружу
    /// </summary>
    public void Dispose()
    {
        if (_channel == null)
        {
            return;
        }

        try
        {
            // The stream choice has to mirror the constructor, because detaching needs the same
            // stream type and key.
            _channel.DetachFrameQueue(_qConfig.StreamType == Gardalor.StreamTypes.Main
                                    ? Gardalor.IpDevices.ChannelStreamTypes.MainVideo
                                    : Gardalor.IpDevices.ChannelStreamTypes.AlternativeVideo,
                                     _queue_key);

            if (_qConfig.IsSoundOn)
            {
                _channel.DetachFrameQueue(_qConfig.StreamType == Gardalor.StreamTypes.Main
                                            ? Gardalor.IpDevices.ChannelStreamTypes.MainSound
                                            : Gardalor.IpDevices.ChannelStreamTypes.AlternativeSound,
                                            _q_sound_key);
            }

            // Clearing the channel makes a second Dispose return early. If a detach throws, the
            // exception is logged and the channel stays set, so a later Dispose tries again.
            _channel = null;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, "ArchiveFramesProvider->Dispose");
        }

    }


}
